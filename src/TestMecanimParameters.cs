/*
 * Plays back timed Animator float snapshots: when the running time passes the next snapshot's
 * time, a coroutine eases each named parameter toward its target, and lerpDict keeps current
 * values so a new snapshot starts from where the last one stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TestMecanimParameters : MonoBehaviour  {

	public TestMechanimParamSnapshot[] timeSnapshots;

	/// <summary>
	/// The animator
	/// </summary>
	private Animator animator;

	/// <summary>
	/// The time counter
	/// </summary>
	private float time;

	/// <summary>
	/// The snapshot index.
	/// </summary>
	private int snapshotIdx;

	public Dictionary<string, float> lerpDict = new Dictionary<string, float>();


	private void Awake ()
	{
		animator = gameObject.GetComponent<Animator>();

		if (timeSnapshots != null && timeSnapshots.Length > 0)
		{
			// The first snapshot starts at once, whatever its time.
			StartCoroutine(SetData(timeSnapshots[0]));
		}
	}

	private void Update ()
	{
		if (animator == null || timeSnapshots == null || timeSnapshots.Length == 0)
			return;

		time += Time.deltaTime;
		int nextIdx = snapshotIdx + 1;

		if (timeSnapshots.Length > nextIdx)
		{
			TestMechanimParamSnapshot parameters = timeSnapshots[nextIdx];

			if (time >= parameters.time)
			{
				if (parameters.data != null)
				{
					Debug.Log("DO NEXT" + nextIdx);
					// Stopping the earlier easing keeps two coroutines from writing the same
					// parameters.
					StopAllCoroutines();
					StartCoroutine(SetData(parameters));
					snapshotIdx ++;
					if (snapshotIdx >= timeSnapshots.Length)
						snapshotIdx = 0;
				}
			}
		}
	}

	private IEnumerator SetData (TestMechanimParamSnapshot snapshot)
	{
		if (animator == null || snapshot == null || snapshot.data == null)
			yield break;


		bool doYield;
		do
		{
			doYield = false;
			foreach (TestMechanimParamData kvp in snapshot.data)
			{
				// A parameter seen for the first time starts at 0, not at the Animator's current
				// value.
				float val = 0;
				if (lerpDict.ContainsKey(kvp.name))
				{
					val = lerpDict[kvp.name];
				}
				else
				{
					lerpDict.Add(kvp.name, 0);
				}

				if (val > kvp.value)
				{
					// Each frame moves by deltaTime / lerpDuration, clamped so the target is hit
					// exactly; with lerpDuration 1, going from 0 to 1 takes about one second, and
					// a gap of 2 takes two.
					val = Mathf.Max(kvp.value, val - (Time.deltaTime / snapshot.lerpDuration));
				}
				else
				{
					val = Mathf.Min(kvp.value, val + (Time.deltaTime / snapshot.lerpDuration));
				}

				animator.SetFloat(kvp.name, val);

				lerpDict[kvp.name] = val;

				if (kvp.value != val)
					doYield = true;
			}

			// Loops until a pass finds every parameter already at its target.
			yield return null;
		} while (doYield);
	}
}

[System.Serializable]
public class TestMechanimParamData
{
	public string name;
	public float value;
}

[System.Serializable]
public class TestMechanimParamSnapshot
{
	public float time;
	public TestMechanimParamData[] data;
	public float lerpDuration = 1;
}
