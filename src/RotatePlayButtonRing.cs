using UnityEngine;

public class RotatePlayButtonRing : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        this.gameObject.transform.Rotate(Vector3.back, -0.2f);
    }
}
