/*
 * Replaces the sprite troop with a dragon model. Setup builds a DragonView once, mounted under
 * this transform and starting fully transparent. The overrides then send facing, sorting, scale,
 * fading and attacks to that model instead of the base class's animator and SpriteRenderer. Path
 * planning and the per-frame movement in the base Update still apply.
 */
using UnityEngine;
using DB;

public class ArmyUnitView_Dragon : ArmyUnitView {
    private DragonView _dragonView;
    private SkillEffectPlayer _effect;

    /// <summary>
    /// The null check keeps an existing model when Setup runs again; Dispose clears it, so the next
    /// Setup rebuilds it.
    /// </summary>
    public override void Setup(ArmyFormationData inFormationData, Param param) {
        base.Setup(inFormationData, param);
        if (_dragonView == null) {
            DragonViewData dragonViewData = DragonUtils.GetDragonViewData((int)param.dragonTendency, param.dragonLevel, 0);
            _dragonView = new DragonView();
            _dragonView.Mount(transform);
            _dragonView.Load(dragonViewData,true,true);
            _dragonView.SetPosition(Vector3.zero);
            _dragonView.SetScale(new Vector3(0.3f,0.3f,0.3f));
            _dragonView.SetAlpha(0);
            _dragonView.SetModelOffset(0,1,0);
        }
    }


    /// <summary>
    /// Still fills _dirV3 and _dirV2 for the base class, but turns the model instead of setting
    /// animator integers or mirroring the scale.
    /// </summary>
    public override void Rotate(Vector3 dirV3) {
        _data._dirV3 = dirV3;
        _data._dirV2 = MarchViewControler.CalcVector3(_data._dirV3);
        _dragonView.RotateInKingdom(dirV3);
    }

    /// <summary>
    /// The model is drawn 50 sorting orders above the requested one.
    /// </summary>
    public override void SetRenderer(int order, string layer) {
        _dragonView.SetRendererLayer("Actor");
        _dragonView.MainRenderer.sortingLayerName = layer;
        _dragonView.MainRenderer.sortingOrder = order + 50;
    }

    /// <summary>
    /// Unlike the base attack, this forces the March layer at order 29999 (30049 for the model) and
    /// does not mirror the attack scale.
    /// </summary>
    public override void Attack(Vector3 attackLocalPosition, Vector3 attackCenter) {
        SetRenderer(29999, "March");
        _data._isAttackAfterMoving = true;
        _data._isFadeOutAfterMoving = false;

        Vector3 defaultScale = Vector3.one * _data.formationData.unitAttackScale;
        TweenScale.Begin(gameObject, 1f, defaultScale);
        ResetAlpha();

        LocalMoveTo(attackLocalPosition, attackCenter, 0);
    }

    /// <summary>
    /// Plays the fire skill effect toward the unit's own world position plus the action-center
    /// offset. It does not set _isAttacking, so this path does not start the base missile loop. The
    /// effect player is created once and reused.
    /// </summary>
    protected override void AttackAnim() {
        if (_dragonView != null) {
            SkillEffectData effectData = new SkillEffectData();
            effectData.animation = "attack_common";
            effectData.sourceVfx = "Prefab/VFX/SkillEffect/fx_dragon_fire";
            effectData.sourceEventId =  1;
            effectData.targetVfx = "Prefab/Dragon/demo_dragon/TargetVfx";
            effectData.targetEventId = 2;
            effectData.faceTarget = true;
            effectData.time = -1;
            effectData.faceTarget = true;


            if (_effect == null) {
                _effect = new SkillEffectPlayer();
            }
            _effect.SetData(effectData);
            _effect.Play((SpriteView)_dragonView, transform.position + _data.actionCenterLocalPosition);
        }
    }

    protected override void MoveAnim(){
        if (_dragonView != null) {
            _dragonView.PlayAnimation("fly", 1f);
        }
        if (_effect != null) {
            _effect.Stop(true);
        }
    }

    public override void Dispose() {
        base.Dispose();
        if (_dragonView != null) {
            _dragonView.Dispose();
        }
        _dragonView = null;
    }

    /// <summary>
    /// No mirroring, since the model's rotation handles facing.
    /// </summary>
    protected override void ResetScale(float scale){
        transform.localScale =  Vector3.one*scale;
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.parent.position + _data.actionCenterLocalPosition, transform.position);
    }

    /// <summary>
    /// Needs the model built by Setup. Only the main renderer's object fades, not its children,
    /// over 0.3 s.
    /// </summary>
    protected override void _FadeIn(float delayTime = 0) {
        if (_dragonView.MainRenderer == null) return;
        iTween.FadeTo(_dragonView.MainRenderer.gameObject, iTween.Hash("alpha", 1, "time", 0.3, "delay", delayTime, "includechildren", false));
    }
    protected override void _FadeOut(float delayTime = 0) {
        if (_dragonView.MainRenderer == null) return;
        iTween.FadeTo(_dragonView.MainRenderer.gameObject, iTween.Hash("alpha", 0, "time", 0.3, "delay", delayTime, "includechildren", false));
    }
    /// <summary>
    /// Stops any running fade on the renderer before forcing full opacity.
    /// </summary>
    protected override void ResetAlpha() {
        if (_dragonView.MainRenderer == null) return;
        iTween.Stop(_dragonView.MainRenderer.gameObject, true);
        _dragonView.SetAlpha(1);

    }
}
