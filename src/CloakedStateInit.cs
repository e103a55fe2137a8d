/*
 * Sets up a cloaked object when its machine enters this initial state. It adds popup buttons and a
 * one-tile range object tagged "cloak" that carries a TriggerCloaked component, plus a second
 * range object using "cloakSR". Finally it turns off every child sprite so the object starts
 * unseen.
 */
using UnityEngine;
using Framework.StateMachine;

public class CloakedStateInit : State
{
    public override void Execute()
    {
        CloakedStateMachine _csm = GetMachine<CloakedStateMachine>();
    }

    public override void Enter()
    {
        base.Enter();

        CloakedStateMachine _csm = GetMachine<CloakedStateMachine>();


        _csm.addPopupActionButton(_csm.gameObject);

        GameObject tileRangeObject = AMManager.Instance().addTileRange(_csm.gameObject, 1, string.Empty, 0f, 0f);
        _csm.setTileRangeGO(tileRangeObject);

        _csm.getTileRangeGO().tag = "cloak";

        AMManager.Instance().addTileRange(_csm.gameObject, 0, "cloakSR", 0f, 0f);
        _csm.getTileRangeGO().AddComponent<TriggerCloaked>();

        _csm.addPopupActionButton(_csm.gameObject);
        _csm.getPopupActionObject().SetActive(false);

        // Only the renderers are disabled; the GameObjects and any colliders under them stay
        // active.
        SpriteRenderer[] srList = _csm.transform.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in srList)
        {
            sr.enabled = false;
        }

    }

    public override void Exit()
    {
        base.Exit();
        CloakedStateMachine _csm = GetMachine<CloakedStateMachine>();
    }
}
