// Stand-in for the TouchKit gesture package: TouchKit.addGestureRecognizer registers recognizers
// with a TouchKit behaviour that it puts on its own game object; each frame that behaviour reads the
// engine's mouse as one finger and feeds began/moved/ended to the recognizers in the order they were
// added. Two recognizers: an angle swipe and a pan. A scene reset starts it again with none.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
	private static TouchKit _instance;

	private readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer> ();
	private bool _touching;
	private Vector2 _lastPosition;

	static TouchKit ()
	{
		EngineHost.SceneReset += () => _instance = null;
	}

	public static void addGestureRecognizer (TKAbstractGestureRecognizer recognizer)
	{
		if (_instance == null) {
			_instance = new GameObject ("TouchKit").AddComponent<TouchKit> ();
		}
		if (!_instance._recognizers.Contains (recognizer)) {
			_instance._recognizers.Add (recognizer);
		}
	}

	private void Update ()
	{
		Vector2 position = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
		TKAbstractGestureRecognizer[] recognizers = _recognizers.ToArray ();
		if (Input.GetMouseButtonDown (0)) {
			_touching = true;
			_lastPosition = position;
			foreach (TKAbstractGestureRecognizer r in recognizers) {
				r.TouchBegan (position);
			}
		}
		if (!_touching) {
			return;
		}
		if (Input.GetMouseButton (0) && position != _lastPosition) {
			_lastPosition = position;
			foreach (TKAbstractGestureRecognizer r in recognizers) {
				r.TouchMoved (position);
			}
		}
		if (Input.GetMouseButtonUp (0)) {
			_touching = false;
			foreach (TKAbstractGestureRecognizer r in recognizers) {
				r.TouchEnded (position);
			}
		}
	}
}

/// <summary>A recognizer fed with one finger's positions in screen pixels (y up).</summary>
public abstract class TKAbstractGestureRecognizer
{
	internal abstract void TouchBegan (Vector2 position);
	internal abstract void TouchMoved (Vector2 position);
	internal abstract void TouchEnded (Vector2 position);
}

/// <summary>
/// Recognized on release when the finger went at least 100 px (straight from where it went down to
/// where it came up) within 0.5 s. swipeAngle: degrees, 0 = right, counter-clockwise, 90 = up.
/// </summary>
public class TKAngleSwipeRecognizer : TKAbstractGestureRecognizer
{
	private const float MinimumDistance = 100f;
	private const float MaximumDuration = 0.5f;

	private Vector2 _start;
	private float _startTime;

	public event Action<TKAngleSwipeRecognizer> gestureRecognizedEvent;

	public float swipeAngle { get; private set; }

	internal override void TouchBegan (Vector2 position)
	{
		_start = position;
		_startTime = Time.time;
	}

	internal override void TouchMoved (Vector2 position) { }

	internal override void TouchEnded (Vector2 position)
	{
		Vector2 delta = position - _start;
		if (delta.magnitude < MinimumDistance || Time.time - _startTime > MaximumDuration + EngineHost.FrameTime / 2) {
			return;
		}
		float angle = (float)(Math.Atan2 (delta.y, delta.x) * 180.0 / Math.PI);
		swipeAngle = angle < 0 ? angle + 360f : angle;
		if (gestureRecognizedEvent != null) {
			gestureRecognizedEvent (this);
		}
	}
}

/// <summary>
/// Recognized once the finger is more than minPanDistance px from where it went down; from then on
/// gestureRecognizedEvent fires on every frame it moves (deltaTranslation = movement since the last
/// frame), and gestureCompleteEvent on release.
/// </summary>
public class TKPanRecognizer : TKAbstractGestureRecognizer
{
	private readonly float _minPanDistance;
	private Vector2 _start;
	private Vector2 _last;
	private bool _recognized;

	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;

	public TKPanRecognizer (float minPanDistance) { _minPanDistance = minPanDistance; }

	public Vector2 deltaTranslation { get; private set; }

	internal override void TouchBegan (Vector2 position)
	{
		_start = _last = position;
		_recognized = false;
		deltaTranslation = Vector2.zero;
	}

	internal override void TouchMoved (Vector2 position)
	{
		deltaTranslation = position - _last;
		_last = position;
		if (!_recognized && (position - _start).magnitude <= _minPanDistance) {
			return;
		}
		_recognized = true;
		if (gestureRecognizedEvent != null) {
			gestureRecognizedEvent (this);
		}
	}

	internal override void TouchEnded (Vector2 position)
	{
		if (!_recognized) {
			return;
		}
		_recognized = false;
		if (gestureCompleteEvent != null) {
			gestureCompleteEvent (this);
		}
	}
}
