/*
 * Turns touches on one UI panel into left, right and jump commands sent through
 * EventManagerScript. Each button's pressed state is kept in its image's sprite. The pointer id
 * holding left/right or jump is remembered, so only that finger's release stops movement or resets
 * jump, with -20 meaning no finger. Presses are hit-tested by x ranges in panel-local coordinates
 * below the top of the side buttons background. Dragging across the left/right boundary switches
 * direction without lifting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamePanelScript : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Left and right share one id because only one of them is held at a time.
    /// </summary>
    private int mLeftRightPointerId = -20;
    private int mJumpPointerId = -20;
    private Image mLeftImage, mRightImage, mJumpImage;

    private Sprite mLeftButtonUpSprite;
    private Sprite mLeftButtonDownSprite;
    private Sprite mRightButtonUpSprite;
    private Sprite mRightButtonDownSprite;
    private Sprite mJumpButtonUpSprite;
    private Sprite mJumpButtonDownSprite;

    /// <summary>
    /// Local y of the top of the side buttons background; touches at or above it are ignored.
    /// </summary>
    private float mUpperButtonsPosition;

    void Start()
    {
        mLeftImage = GameObject.Find("LeftImage").GetComponent<Image>();
        mRightImage = GameObject.Find("RightImage").GetComponent<Image>();
        mJumpImage = GameObject.Find("JumpImage").GetComponent<Image>();

        mLeftButtonUpSprite = mLeftImage.sprite;
        mLeftButtonDownSprite = Resources.Load<Sprite>("run-bt-left-down");

        mRightButtonUpSprite = mRightImage.sprite;
        mRightButtonDownSprite = Resources.Load<Sprite>("run-bt-right-down");

        mJumpButtonUpSprite = mJumpImage.sprite;
        mJumpButtonDownSprite = Resources.Load<Sprite>("jump-bt-down");

        GameObject sideButtonsBKImage  = GameObject.Find("SideButtonsBKImage");
        float sideButtonsBKImageYPos = sideButtonsBKImage.gameObject.transform.localPosition.y;
        float sideButtonsBKImageHeight = sideButtonsBKImage.gameObject.GetComponent<RectTransform>().sizeDelta.y;
        // Top edge as local y plus height; for example, y -300 and height 200 give -100.
        mUpperButtonsPosition = (sideButtonsBKImageYPos + sideButtonsBKImageHeight);
    }

    /// <summary>
    /// Only the finger that pressed can release. The direction finger resets both arrows and sends
    /// CHARACTER_STOP, while the jump finger resets the jump sprite. A release with no
    /// pointerEnter, or whose point cannot be mapped into its rectangle, changes nothing.
    /// </summary>
    public void OnPointerUp(PointerEventData data)
    {
        if (data.pointerEnter != null)
        {
            Vector2 localPos;
            RectTransform rt = data.pointerEnter.GetComponent<RectTransform>();
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, data.position, data.pressEventCamera, out localPos))
            {
                return;
            }
            if (data.pointerId == mLeftRightPointerId)
            {
                mLeftImage.sprite = mLeftButtonUpSprite;
                mRightImage.sprite = mRightButtonUpSprite;
                mLeftRightPointerId = -20;

                EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_STOP, null);
            }
            else if (data.pointerId == mJumpPointerId)
            {
                mJumpPointerId = -20;
                mJumpImage.sprite = mJumpButtonUpSprite;
            }
        }
    }

    /// <summary>
    /// Zones by local x, all with exclusive bounds: left from -530 to -290, right from -290 to 40,
    /// jump from 240 to 530, so x = -100 presses right. A button already showing its down sprite
    /// ignores another press.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        if (data.pointerEnter != null)
        {
            Vector2 localPos;
            RectTransform rt = data.pointerEnter.GetComponent<RectTransform>();
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, data.position, data.pressEventCamera, out localPos))
            {
                return;
            }

            if (localPos.y < mUpperButtonsPosition)
            {
                if (localPos.x < -290f && localPos.x > -530f)
                {
                    if (mLeftImage.sprite == mLeftButtonUpSprite)
                    {
                        mLeftImage.sprite = mLeftButtonDownSprite;
                        mLeftRightPointerId = data.pointerId;

                        EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_GO_LEFT, null);
                    }
                }
                else if (localPos.x < 40f && localPos.x > -290f)
                {
                    if (mRightImage.sprite == mRightButtonUpSprite)
                    {
                        mRightImage.sprite = mRightButtonDownSprite;
                        mLeftRightPointerId = data.pointerId;

                        EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_GO_RIGHT, null);
                    }
                }
                else if (localPos.x < 530f && localPos.x > 240f
                      && mJumpImage.sprite == mJumpButtonUpSprite)
                {
                    mJumpImage.sprite = mJumpButtonDownSprite;
                    mJumpPointerId = data.pointerId;

                    EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_JUMP, null);
                }
            }
        }
    }

    /// <summary>
    /// Dragging the direction finger into the other zone swaps the arrows and resends the
    /// direction. Here the left zone reaches to -240 and is tested first, so x = -260 counts as
    /// left while dragging.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        if (data.pointerEnter != null)
        {
            // The jump finger never steers.
            if (data.pointerId == mJumpPointerId)
            {
                return;
            }

            Vector2 localPos;
            RectTransform rt = data.pointerEnter.GetComponent<RectTransform>();
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, data.position, data.pressEventCamera, out localPos))
            {
                return;
            }

            if (localPos.y < mUpperButtonsPosition)
            {
                if (localPos.x < -240f && localPos.x > -530f)
                {
                    if(mRightImage.sprite == mRightButtonDownSprite)
                    {
                        mRightImage.sprite = mRightButtonUpSprite;
                        mLeftImage.sprite = mLeftButtonDownSprite;
                        EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_GO_LEFT, null);
                    }
                    else if (mLeftImage.sprite == mLeftButtonUpSprite)
                    {
                        mLeftImage.sprite = mLeftButtonDownSprite;
                        // Dragging onto a released arrow claims it for this pointer, even if the
                        // drag began elsewhere.
                        mLeftRightPointerId = data.pointerId;
                        EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_GO_LEFT, null);
                    }
                }
                else if (localPos.x < 40f && localPos.x > -290f)
                {
                    if (mLeftImage.sprite == mLeftButtonDownSprite)
                    {
                        mLeftImage.sprite = mLeftButtonUpSprite;
                        mRightImage.sprite = mRightButtonDownSprite;
                        EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_GO_RIGHT, null);
                    }
                    else if (mRightImage.sprite == mRightButtonUpSprite)
                    {
                        mRightImage.sprite = mRightButtonDownSprite;
                        mLeftRightPointerId = data.pointerId;
                        EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_GO_RIGHT, null);
                    }
                }
            }
        }
    }
}
