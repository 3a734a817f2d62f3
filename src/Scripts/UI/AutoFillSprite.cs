/*
 * Drives a sprite's fill from an animation curve evaluated at the scaled seconds since the
 * component was last enabled, so each enable replays the curve from the start.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class AutoFillSprite : MonoBehaviour 
{
	[SerializeField]
	private AnimationCurve _curve = null;

	private UISprite _sprite;
	private float _elapsedTime;

	void Awake()
	{
		_sprite = GetComponent<UISprite>();
	}

	void OnEnable()
	{
		_elapsedTime = 0;
		_sprite.fillAmount = _curve.Evaluate(0);
	}

	void Update()
	{
		_sprite.fillAmount = _curve.Evaluate(_elapsedTime += Time.deltaTime);
	}
}
