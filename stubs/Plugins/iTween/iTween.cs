// Stand-in for the iTween tweening package: ValueTo tweens a number from "from" to "to" over "time"
// seconds after "delay", sending the current value to the "onupdate" method of the target each frame
// and then calling its "oncomplete" method. Each tween is an iTween component on the target, so it
// pauses while the target is inactive; Stop removes a target's tweens without completing them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// Tolerance (seconds) for float drift when deciding that a delay or a tween is over.
	private const double Epsilon = 1e-4;

	private float _from;
	private float _to;
	private double _time;
	private double _delay;
	private Func<float, float> _ease;
	private string _onUpdate;
	private string _onComplete;
	private double _elapsed;
	private bool _finished;

	/// <summary>A Hashtable from alternating keys and values ("time", 0.6f, "easetype", ...).</summary>
	public static Hashtable Hash (params object[] args)
	{
		if (args.Length % 2 != 0) {
			throw new ArgumentException ("iTween.Hash needs an even number of arguments (key, value pairs).");
		}
		Hashtable table = new Hashtable (args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Starts a tween of a number on target; "from" and "to" are required.</summary>
	public static void ValueTo (GameObject target, Hashtable args)
	{
		if (target == null) {
			throw new ArgumentNullException ("target");
		}
		if (!args.ContainsKey ("from") || !args.ContainsKey ("to")) {
			throw new ArgumentException ("iTween.ValueTo needs \"from\" and \"to\".");
		}
		iTween tween = target.AddComponent<iTween> ();
		tween._from = ToFloat (args["from"]);
		tween._to = ToFloat (args["to"]);
		tween._time = args.ContainsKey ("time") ? ToFloat (args["time"]) : 1f;
		tween._delay = args.ContainsKey ("delay") ? ToFloat (args["delay"]) : 0f;
		tween._ease = Easing (args.ContainsKey ("easetype") ? Convert.ToString (args["easetype"]) : "easeoutquad");
		tween._onUpdate = args["onupdate"] as string;
		tween._onComplete = args["oncomplete"] as string;
	}

	/// <summary>Ends every tween of target at once; their oncomplete is not sent.</summary>
	public static void Stop (GameObject target)
	{
		if (target == null) {
			return;
		}
		foreach (iTween tween in target.GetComponents<iTween> ()) {
			tween._finished = true;
			Destroy (tween);
		}
	}

	private static float ToFloat (object value)
	{
		return Convert.ToSingle (value, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>The eased progress (0..1) for a linear progress t (0..1).</summary>
	private static Func<float, float> Easing (string name)
	{
		switch (name.Trim ().ToLowerInvariant ()) {
		case "easeoutquad":
			return t => t * (2f - t);
		default:
			throw new ArgumentException ("iTween: unsupported easetype \"" + name + "\".");
		}
	}

	private void Update ()
	{
		if (_finished) {
			return;
		}
		_elapsed += Time.deltaTime;
		double running = _elapsed - _delay;
		if (running <= Epsilon) {
			return;
		}
		bool last = _time <= 0 || running >= _time - Epsilon;
		float value = last ? _to : _from + (_to - _from) * _ease ((float)Math.Max (0, running / _time));
		if (_onUpdate != null) {
			gameObject.SendMessage (_onUpdate, value);
		}
		if (!last || _finished) {
			return;
		}
		_finished = true;
		Destroy (this);
		if (_onComplete != null) {
			gameObject.SendMessage (_onComplete);
		}
	}
}
