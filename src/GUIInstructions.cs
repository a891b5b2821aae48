/*
 * Draws a fixed block of help text every GUI pass as a 600 by 400 label centred on screen in the
 * CustomTextBox style. Nothing is drawn while GUINavegation.loading is set.
 */
using System;
using UnityScript.Lang;
[System.Serializable]
public class GUIInstructions : UnityEngine.MonoBehaviour
{
    public UnityEngine.Vector2 scrollViewVector;

    public UnityEngine.GUIStyle CustomTextBox;

    /// <summary>
    /// Typed as object, so the GUI.Label overload below is picked at run time through
    /// UnityRuntimeServices.Invoke rather than at compile time.
    /// </summary>
    public object instructions;

    public GUIInstructions()
    {
        this.scrollViewVector = UnityEngine.Vector2.zero;
    }

    public virtual void OnGUI()
    {
        // Reassigned on every OnGUI call, so any other value stored in the field is replaced
        // before it is drawn.
        this.instructions = "Playing Island Racer is easy and fun. Just select your island, select your car and play in one of three different modes: In Practice mode you race against the clock, in Match mode you race against a reckless computer driver, and in Online mode you race against other players via Internet. When the race starts, use your keyboard as follows:\n\nLeft and right arrow keys: Steering left and right\nUp and down arrow keys: Accelerate forward or backwards\nSpacebar: Applies the brakes to stop the car\nLetter C: Toggles between three different cameras\nLetter B: Temporarily changes the view to look back\nLetter T: Top perspective view. To get back on track\nCommand-F: Toggles between fullscreen and normal mode\n\nTo play online, just login and invite an available player, or wait to get invited. When you are logged-in you see a list of connected players along with their connection status, you can either double click an available player or wait until someone invites you to play online. The race starts a few seconds after the invited player accepts the invitation.";
        if (!GUINavegation.loading)
        {
            // The label is centred by offsetting half its size; on a 1024 by 768 screen the rect
            // spans x 212 to 812 and y 184 to 584.
            UnityRuntimeServices.Invoke(typeof(UnityEngine.GUI), "Label", new object[] {

				new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 300, UnityEngine.Screen.height / 2 - 200, 600, 400), this.instructions, this.CustomTextBox
			}, typeof(UnityEngine.MonoBehaviour));
        }
    }

    public virtual void Main()
    {
    }
}
