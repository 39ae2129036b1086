/*
 * Runs the attack phase of a march view's state sequence. Prepare hides the path and the view,
 * then either starts an attack animation or marks the action complete at once. OnProcessHandler
 * waits for completion, then hides the view for encamp/gather or fortress cases and picks a
 * transition, preferring a returning state over the finish state. Rally members and fortress
 * attacks wait on the controller's rally or fortress checks, which are retried on every process
 * tick.
 */
using UnityEngine;
using DG.Tweening;
using DB;

public class MarchActionState : MarchBaseState
{
    public MarchActionState()
    {
    }
    public override string Key
    {
        get
        {
            return "march_action";
        }
    }

    /// <summary>
    /// Set in Prepare or NormalAttack, or later by the delayed ActionAnimationComplete callback;
    /// OnProcessHandler does nothing until it is true.
    /// </summary>
    bool actionComplete = false;

    protected override void Prepare()
    {
        this.Controler.DestoryPath();
        this.Controler.HideClickCollider();
        NGUITools.SetActive(this.Controler.gameObject, false);
        // Only attack-type marches animate. fortress_attack also needs isCanAttackFortress, and
        // every other type completes immediately with the view still hidden.
        switch (this.StateData.marchType)
        {
            case MarchData.MarchType.city_attack:
            case MarchData.MarchType.encamp_attack:
            case MarchData.MarchType.monster_attack:
            case MarchData.MarchType.rally_attack:
            case MarchData.MarchType.gve_rally_attack:
            case MarchData.MarchType.attack:
                this.NormalAttack();
                break;
            case MarchData.MarchType.fortress_attack:
                if (this.StateData.isCanAttackFortress)
                {
                    this.NormalAttack();
                }
                else
                {
                    this.actionComplete = true;
                }
                break;
            default:
                this.actionComplete = true;
                break;
        }
    }

    private void NormalAttack()
    {
        // When the state machine starts directly in this state for a march that is already
        // encamping or gathering, the attack is not replayed: the view stays hidden and the state
        // completes.
        if (this.StateData.marchState == MarchData.MarchState.encamping
            || this.StateData.marchState == MarchData.MarchState.gathering)
        {
            if (this.IsInitState)
            {
                NGUITools.SetActive(this.Controler.gameObject, false);
                this.actionComplete = true;
                return;
            }
        }

        NGUITools.SetActive(this.Controler.gameObject, true);
        this.actionComplete = false;
        this.Controler.AttackAction();
		AudioManager.Instance.PlaySound("sfx_march_attacking");
		
		PVPSystem.inst.TriggerEvent(PVPEventType.Attack, StateData.targetLocation);
        // Completion is timed rather than tied to the animation: ten seconds after the attack
        // starts, actionComplete becomes true.
        GameEngine.Instance.DelayToInvoke(ActionAnimationComplete, 10f);
		
		AudioManager.Instance.PlaySound("sfx_march_attacking");
    }

    private void ActionAnimationComplete()
    {
        this.actionComplete = true;
    }

    protected override void OnProcessHandler()
    {
        if (!actionComplete)
        {
            return;
        }

        if (this.actionComplete)
        {
            // For attacks that leave the troops encamped or gathering, the moving view is hidden
            // at this point.
            if (this.StateData.marchType == MarchData.MarchType.attack || this.StateData.marchType == MarchData.MarchType.encamp_attack || this.StateData.marchType == MarchData.MarchType.gather_attack)
            {
                if (this.StateData.marchData.state == MarchData.MarchState.encamping ||
                    this.StateData.marchData.state == MarchData.MarchState.gathering)
                {
                    NGUITools.SetActive(this.Controler.gameObject, false);
                }
            }

            if (this.StateData.isFortressAttack)
            {
                NGUITools.SetActive(this.Controler.gameObject, false);
            }
        }

        // A non-rally, non-fortress march moves on at once. rally_attack and gve_rally_attack also
        // move on at once, while any other march with a rallyId waits for RallyIsDone.
        if (this.StateData.rallyId <= 0 && !this.StateData.isFortressAttack)
        {
            this.ChangeState();
        }
        else if (this.StateData.rallyId > 0 && !this.StateData.isFortressAttack)
        {
            if (StateData.marchType == MarchData.MarchType.rally_attack || StateData.marchType == MarchData.MarchType.gve_rally_attack)
            {
                ChangeState();
            }
            else if (this.Controler.RallyIsDone())
            {
                this.ChangeState();
            }
        }

        // rally_attack and fortress_attack report completion to the march system with the target
        // coordinates on every tick, and the state then waits for FortressAttackDone.
        if (this.StateData.isFortressAttack)
        {
            if (this.StateData.marchType == MarchData.MarchType.rally_attack
                || this.StateData.marchType == MarchData.MarchType.fortress_attack
                )
            {
                GameEngine.Instance.marchSystem.SetFortressAttackDone(this.StateData.marchId, this.StateData.targetLocation.X, this.StateData.targetLocation.Y);
            }
            if (this.Controler.FortressAttackDone())
            {
                this.ChangeState();
            }
        }

    }

    /// <summary>
    /// If neither returning nor finish data exists yet, nothing changes, and the next tick calls
    /// this again.
    /// </summary>
    private void ChangeState()
    {
        if (this.Controler.HasReturingStateData())
        {
            this.Controler.NextState();
        }
        else if (this.Controler.HasFinishStateData())
        {
            this.Controler.SetFinishState();
        }
    }
}
