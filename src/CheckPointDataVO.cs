/// <summary>
/// Holds one checkpoint's saved state as plain public fields, with no behaviour of its own.
/// </summary>
public class CheckPointDataVO
{

    public int taperIndex;
    public TaperItemParamsVO[,] itemParams;
    public bool[,] vanishedTapersIndex;
    public bool isBig;
    public bool isFacingRight;
    public int currentTimer;

}
