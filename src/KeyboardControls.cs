/*
 * Reads keyboard and mouse state each frame and writes it into the shared GameplayInputAction. The
 * vertical axis is split into non-negative Gas and Reverse values. Attack keys become flags that
 * are true only on the frame the key goes down, and Brake is held at 1 while Space is down.
 */
using UnityEngine;

public class KeyboardControls : InputProvider
{
    public GameplayInputAction inputAction;

    // Update is called once per frame
    void Update()
    {
            inputAction.Vertical = Input.GetAxis("Vertical");
            inputAction.Horizontal = Input.GetAxis("Horizontal");
            // At most one of Gas and Reverse is non-zero: Vertical -0.6 gives Reverse 0.6 and Gas
            // 0, so reversing is reported as a positive amount.
            if (inputAction.Vertical < 0)
            {
                inputAction.Reverse = -inputAction.Vertical;
                inputAction.Gas = 0f;
            }
            else if (inputAction.Vertical > 0)
            {
                inputAction.Gas = inputAction.Vertical;
                inputAction.Reverse = 0f;
            }
            else
            {
                inputAction.Gas = 0;
                inputAction.Reverse = 0;
            }

            if (Input.GetKeyDown(KeyCode.J))
            {
                inputAction.PunchLeft = true;
            }
            else
            {
                inputAction.PunchLeft = false;
            }
            if (Input.GetKeyDown(KeyCode.K))
            {
                inputAction.PunchRight = true;
            }
            else
            {
                inputAction.PunchRight = false;

            }
            if (Input.GetKeyDown(KeyCode.U))
            {
                inputAction.KickLeft = true;
            }
            else
            {
                inputAction.KickLeft = false;
            }

            if (Input.GetKeyDown(KeyCode.I))
            {
                inputAction.KickRight = true;
            }
            else
            {
                inputAction.KickRight = false;
            }
            if (Input.GetMouseButtonDown(0))
            {
                inputAction.AttackLeft = true;
            }
            else
            {
                inputAction.AttackLeft = false;
            }
            if (Input.GetMouseButtonDown(1))
            {
                inputAction.AttackRight = true;
            }
            else
            {
                inputAction.AttackRight = false;
            }
            if( Input.GetKey(KeyCode.Space) == true )
            {
                inputAction.Brake = 1.0f;
            }
            else
            {
                inputAction.Brake = 0.0f;
            }
    }
}
