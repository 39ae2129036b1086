using System;
using UnityEngine;

/// <summary>
/// A model shown in the scene: a root object mounted under a parent transform that holds the
/// loaded prefab. Reports each change of its loading state through OnStateChange (old, new).
/// </summary>
public class SpriteView
{
	public enum State
	{
		Initialized,
		Loaded
	}

	public event Action<State, State> OnStateChange;

	protected GameObject _root;
	protected GameObject _model;
	private State _state = State.Initialized;
	private int _layer = -1;
	private float _alpha = 1f;

	/// <summary>
	/// The first renderer of the loaded model, or null while nothing is loaded.
	/// </summary>
	public Renderer MainRenderer
	{
		get { return _model != null ? _model.GetComponentInChildren<Renderer>(true) : null; }
	}

	public void Mount(Transform parent)
	{
		Mount(parent, Vector3.zero, Quaternion.identity, Vector3.one);
	}

	public void Mount(Transform parent, Vector3 position, Quaternion rotation, Vector3 scale)
	{
		if (_root == null)
		{
			_root = new GameObject(GetType().Name);
		}
		_root.transform.SetParent(parent, false);
		_root.transform.localPosition = position;
		_root.transform.localRotation = rotation;
		_root.transform.localScale = scale;
		if (_layer < 0 && parent != null)
		{
			SetRendererLayer(parent.gameObject.layer);
		}
	}

	public void SetPosition(Vector3 position)
	{
		_root.transform.localPosition = position;
	}

	public void SetRotation(Quaternion rotation)
	{
		_root.transform.localRotation = rotation;
	}

	public void SetScale(Vector3 scale)
	{
		_root.transform.localScale = scale;
	}

	public void SetRendererLayer(string layerName)
	{
		SetRendererLayer(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// The layer is kept, so a model loaded later is put on it as well.
	/// </summary>
	public void SetRendererLayer(int layer)
	{
		_layer = layer;
		if (_root != null)
		{
			NGUITools.SetLayer(_root, layer);
		}
	}

	/// <summary>
	/// Sets the alpha of every renderer of the model; a model loaded later takes it as well.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		_alpha = alpha;
		if (_model == null)
		{
			return;
		}
		foreach (Renderer r in _model.GetComponentsInChildren<Renderer>(true))
		{
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
		}
	}

	/// <summary>
	/// Plays a state of the model's animator, blending over fadeTime seconds (0 switches at once).
	/// </summary>
	public void PlayAnimation(string name, float fadeTime)
	{
		Animator animator = _model != null ? _model.GetComponentInChildren<Animator>(true) : null;
		if (animator == null)
		{
			return;
		}
		if (fadeTime > 0f)
		{
			animator.CrossFade(name, fadeTime);
		}
		else
		{
			animator.Play(name);
		}
	}

	public void SetAnimationStateTrigger(string trigger)
	{
		Animator animator = _model != null ? _model.GetComponentInChildren<Animator>(true) : null;
		if (animator != null)
		{
			animator.SetTrigger(trigger);
		}
	}

	/// <summary>
	/// Replaces the model with an instance of the prefab at path, under the root, on the view's
	/// layer and alpha, and moves the state to Loaded.
	/// </summary>
	protected void LoadModel(string path)
	{
		UnloadModel();
		GameObject prefab = AssetManager.Instance.HandyLoad(path, null) as GameObject;
		if (prefab == null)
		{
			return;
		}
		_model = UnityEngine.Object.Instantiate(prefab) as GameObject;
		_model.transform.SetParent(_root.transform, false);
		if (_layer >= 0)
		{
			NGUITools.SetLayer(_model, _layer);
		}
		SetAlpha(_alpha);
		OnModelLoaded();
		ChangeState(State.Loaded);
	}

	protected virtual void OnModelLoaded()
	{
	}

	private void UnloadModel()
	{
		if (_model != null)
		{
			UnityEngine.Object.Destroy(_model);
			_model = null;
			ChangeState(State.Initialized);
		}
	}

	private void ChangeState(State state)
	{
		State old = _state;
		_state = state;
		if (OnStateChange != null)
		{
			OnStateChange(old, state);
		}
	}

	public void Dispose()
	{
		UnloadModel();
		if (_root != null)
		{
			UnityEngine.Object.Destroy(_root);
			_root = null;
		}
		OnStateChange = null;
	}
}
