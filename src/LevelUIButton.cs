/*
 * Forwards a click to LevelUI.SoloLevel or LevelUI.MuteLevel, passing this button's LevelName.
 */
using UnityEngine;

public class LevelUIButton : MonoBehaviour
{
    public string LevelName;
    public LevelUI UI;
    public void SoloLevel()
    {
        this.UI.SoloLevel(this.LevelName);
    }
    public void MuteLevel()
    {
        this.UI.MuteLevel(this.LevelName);
    }
}
