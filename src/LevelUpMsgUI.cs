/*
 * Binds the canvas's LevelUpMsgUI child as this panel's root and starts it hidden; its other
 * overrides do no work.
 */
using UnityEngine;

public class LevelUpMsgUI : SolroVio.IUserInterface
{
    public override void Initialize(GameObject canvas)
    {
        rootUI = canvas.transform.Find("LevelUpMsgUI").gameObject;
        Hide(false);
    }

    public override void Release()
    {
    }

    public override void Update()
    {
        if (!IsVisible())
            return;
    }
}
