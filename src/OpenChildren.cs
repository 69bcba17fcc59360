using UnityEngine;

/// <summary>
/// "Look Inside": the asset's own shell fades to the fader's see-through level and its children
/// are shown.
/// </summary>
public class OpenChildren : Interaction
{
    public override void Run()
    {
        FaderSystem Fader = DataCore.GetCore().GetComponent<FaderSystem>();
        Fader.FadeItem(gameObject, Fader.DefaultAlpha, false);
        foreach (Transform Child in transform)
        {
            Child.gameObject.SetActive(true);
        }
    }
}
