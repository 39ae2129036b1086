/*
 * Animates a progress bar from its current value to troopPercent / maxPercent over
 * _ANIM_DURING_TIME seconds, shaped by curve, and prints troopPercent as a percentage.
 */
using UnityEngine;

public class ParadeGroundTroopsPercentProgress : MonoBehaviour {
	public UIProgressBar progress;
	public UILabel percentText;
	
	public float _ANIM_DURING_TIME = 1f;
	private float _startPercent;
	private float _targetPercent;
	private float _deltaPercent;
	private float _startTime;
	private bool _startAnim;
	public AnimationCurve curve;

	public void Setup(float maxPercent, float troopPercent, bool isTrap = false) {
		_startPercent = progress.value;
		_targetPercent = (maxPercent != 0) ? troopPercent / maxPercent : 0;
		_deltaPercent = _targetPercent - _startPercent;
		_startTime = Time.time;
		_startAnim = true;
		if(!isTrap){
			// The small addend keeps float error from truncating a value down. For example, 0.1234
			// shows "12%" here, and the trap branch gives (int)(123.4) / 10 = 12.3, shown as
			// "12.3%".
			percentText.text = string.Format("{0}%", (int)(troopPercent*100 + 0.0001f));
		}else{
			percentText.text = string.Format("{0}%",(int)(troopPercent*1000+0.0001f)/10.0f);
		}
	}
	
	public void Update() {
		if (_startAnim) {
			if (Time.time - _startTime > _ANIM_DURING_TIME) {
				progress.value = _targetPercent;
				_startAnim = false;
			}
			else {
				progress.value = _startPercent + _deltaPercent * curve.Evaluate((Time.time-_startTime)/_ANIM_DURING_TIME);
			}
		}
	}
}
