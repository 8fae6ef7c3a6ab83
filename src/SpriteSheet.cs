/*
 * Plays a sprite-sheet animation on demand. The renderer starts hidden; StartWork shows it and
 * resets the time counter, and Update then steps through cells left to right and top to bottom at
 * _fps. In one-shot mode, drawing the last cell hides the renderer and stops playback; otherwise
 * the index wraps and the animation loops.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour {
    
    Vector2 _size;
    Renderer _myRenderer;

    public int _uvTieX = 1;
    public int _uvTieY = 1;
    /// <summary>
    /// When true, playback ends after the bottom-right cell is drawn.
    /// </summary>
    public bool oneShot = true;
    public int _fps = 10;

    int _lastIndex = -1;
    float timeCounter = 0;

    /// <summary>
    /// Set by StartWork and cleared when a one-shot run ends; Update does nothing while it is
    /// false.
    /// </summary>
    public bool isWorking;

    void Start()
    {
        _size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);
        _myRenderer = this.GetComponent<Renderer>();
        if (_myRenderer == null)
        {
            enabled = false;
            return;
        }
        // Kept hidden so nothing shows until StartWork is called.
        _myRenderer.enabled = false;
    }

    public void StartWork()
    {
        timeCounter = 0;
        isWorking = true;
        _myRenderer.enabled = true;
    }

    void Update()
    {
        if(isWorking)
        {
            timeCounter += Time.deltaTime;

            // Example: a 3x3 grid at 10 fps after 0.85 s gives (int)8.5 = 8, and 8 % 9 = 8, the
            // last cell (u 2, v 2).
            int index = (int)(timeCounter * _fps) % (_uvTieX * _uvTieY);



            if (index != _lastIndex)
            {

                int u = index % _uvTieX;
                int v = index / _uvTieX;



                Vector2 offset = new Vector2(u * _size.x, 1.0f - _size.y - v * _size.y);

                _myRenderer.material.SetTextureOffset("_MainTex", offset);
                _myRenderer.material.SetTextureScale("_MainTex", _size);

                // The last cell is drawn before stopping, and then the renderer is hidden in the
                // same frame.
                if (oneShot && u == _uvTieX - 1 && v == _uvTieY - 1)
                {
                    isWorking = false;
                    timeCounter = 0;
                    _myRenderer.enabled = false;
                }
                else
                {
                    _lastIndex = index;
                }
            }
        }
    }
}
