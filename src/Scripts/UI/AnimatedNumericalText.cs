/*
 * Counts a label's number toward a target over time. SetValue arms the animation, and Update
 * interpolates from _currentValue to the goal, writing the rounded value through _stringFormat. It
 * uses unscaled time, so it keeps counting while game time is paused.
 */
using UnityEngine;

public class AnimatedNumericalText : MonoBehaviour
{
	[SerializeField]
	private string _stringFormat = null;

	private UILabel _myLabel;

	private float _currentValue;
	private float _goalValue;
	private float _animationTime;
	private float _currentAnimationTime;
	private bool _animating;

	void Awake ()
	{
		_myLabel = GetComponent<UILabel>();
		_animating = false;
		_currentValue = 0;
	}

	void Update ()
	{
		if(_animating)
		{
			_currentAnimationTime += Time.unscaledDeltaTime;

            // Going from 0 to 100 over 1 s shows 25 at 0.25 s. The start value changes only when
            // an animation finishes or SetNonAnimatedValue runs, so calling SetValue mid-animation
            // restarts from the old start.
            if (_currentAnimationTime < _animationTime)
            {

                var updatedValue = Mathf.RoundToInt(Mathf.Lerp(_currentValue, _goalValue, _currentAnimationTime / _animationTime));
                _myLabel.text = string.Format(_stringFormat, updatedValue);
            }

            else
            {
                _currentValue = _goalValue;
                _myLabel.text = string.Format(_stringFormat, _currentValue);
                _animating = false;
            }
		}
	}

	public void SetNonAnimatedValue(int setValue)
	{
		_currentValue = setValue;
		_myLabel.text = string.Format(_stringFormat, _currentValue);
	}

	public void SetValue(float setValue, float animationTime = 1.0f)
	{
		_animating = true;
		_animationTime = animationTime;
		_currentAnimationTime = 0;
		_goalValue = setValue;
	}
}
