/*
 * MonoBehaviour holding one SimpleJSON node for a prize record.
 */
using UnityEngine;
using SimpleJSON;

public class PremioVO : MonoBehaviour {

	public JSONNode premio;

	public PremioVO () {}



}
