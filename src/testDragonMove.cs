/*
 * Test driver for a dragon Animator: Q fires the jump trigger, holding W sets speed to 1 and
 * releasing it sets speed to 0, and the current state is logged every frame.
 */
using UnityEngine;

public class testDragonMove : MonoBehaviour
{

    Animator anim;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            anim.SetTrigger("jump");
        }

        if (Input.GetKey(KeyCode.W))
        {
            anim.SetFloat("speed", 1);
        }
        else
        {
            anim.SetFloat("speed", 0);
        }

        // Compares the hash of "jump" with the layer-0 state's full path hash and logs both values
        // each frame.
        int jumpHash = Animator.StringToHash("jump");
        AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
        Debug.Log("is: Jumping: " + currentState.IsName("jump"));
        if (jumpHash == currentState.fullPathHash)
        {
            Debug.Log("Jumping!");
        }
        Debug.Log("name: " + currentState.fullPathHash + ", jump: " + jumpHash);
    }
}
