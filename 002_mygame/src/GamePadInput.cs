/*
 * Enumerates input device kinds and button identifiers for joystick and mouse input.
 */
using System.Windows.Forms;
using SlimDX;
using SlimDX.DirectInput;

namespace mygame
{
    /*********************
    * 入力のタイプ
    *********************/
    enum GI_DEVICE {
        /// <summary>
        /// Each value is a separate bit, so devices combine with bitwise OR.
        /// </summary>
        GI_KEYBOARD     = 0x00000001,
        GI_JOYSTICK1    = 0x00000002,
        GI_MOUSE        = 0x00000004
    }

    enum GI_BUTTON {
        //JOYSTICK
        GI_BUTTON1,
        GI_BUTTON2,
        GI_BUTTON3,
        GI_BUTTON4,
        GI_BUTTON5,
        GI_BUTTON6,
        GI_BUTTON7,
        GI_BUTTON8,
        GI_BUTTON9,
        GI_BUTTON10,
        GI_LEFT,
        GI_RIGHT,
        GI_UP,
        GI_DOWN,

        //MOUSE
        GI_LBUTTON,
        GI_RBUTTON,
        GI_MBUTTON,

        /// <summary>
        /// Numbered 17, the count of buttons listed before it.
        /// </summary>
        GI_BUTTON_MAX,
    }

}
