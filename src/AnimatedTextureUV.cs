/*
 * Loops a material's main texture through a grid of frames, _uvTieX across by _uvTieY down. The
 * frame is picked from time since level load times _fps, and the material is written only when the
 * frame changes.
 */
using UnityEngine;

public class AnimatedTextureUV : MonoBehaviour {
    
    Vector2 _size;
    Renderer _myRenderer;

    public int _uvTieX = 1;
    public int _uvTieY = 1;

    public int _fps = 10;

    int _lastIndex = -1;

    void Start()
    {
        _size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);
        _myRenderer = this.GetComponent<Renderer>();
        if (_myRenderer == null)
        {
            enabled = false;
        }
    }

    void Update()
    {
       
        // Example: a 4x2 grid at 10 fps after 1.25 s gives (int)12.5 = 12, and 12 % 8 = frame 4,
        // which is u 0, v 1.
        int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX * _uvTieY);

     

        if (index != _lastIndex)
        {
            
            int u = index % _uvTieX;
            int v = index / _uvTieX;

            

            // Rows count from the top, so v 0 maps to offset y = 1 - size.y.
            Vector2 offset = new Vector2(u * _size.x, 1.0f - _size.y - v * _size.y);

            _myRenderer.material.SetTextureOffset("_MainTex", offset);
            _myRenderer.material.SetTextureScale("_MainTex", _size);

            _lastIndex = index;
        }
    }
}
