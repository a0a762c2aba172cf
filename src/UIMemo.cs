/*
 * Shows two memo cards, each with four point markers that appear with a tween. Awake builds the
 * marker table from children named "0" to "3" and hides every card and marker. If the number of
 * card objects differs from MAX, Awake logs an error and leaves the table unbuilt.
 */
using UnityEngine;
using System.Collections;

public class UIMemo : MonoBehaviour
{
	public enum CardType
	{
		Card2,
		CardA,

		MAX
	}

	[SerializeField] private GameObject[] _Object;
	private GameObject[][] _Point;

	private bool _Enabled;

	void Awake()
	{
		if(_Object.Length != (int)CardType.MAX)
		{
			Debug.LogError("_Object != type_count");

			return;
		}

		int point_count = 4;
		_Point = new GameObject[_Object.Length][];
		for(int i=0; i<_Object.Length; i++)
		{
			GameObject[] point_object = new GameObject[point_count];
			for(int j=0; j<point_count; j++)
			{
				point_object[j] = _Object[i].transform.Find(j.ToString()).gameObject;
				point_object[j].SetActive(false);
			}

			_Point[i] = point_object;

			_Object[i].SetActive(false);
		}
	}

	public void EnabledUI(CardType card_type, bool set)
	{
		print("UIMemo:EnabledUI");
		_Object[(int)card_type].SetActive(set);
	}

	/// <summary>
	/// Subtracting 49 for Card2 or 45 for CardA gives the marker index, so Card2 takes 49 to 52 and
	/// CardA 45 to 48. For example, CardA with 46 shows marker 1.
	/// </summary>
	public void SetPoint(CardType card_type, int point, bool visual = true)
	{
		int cache_point = -1;
		if(card_type == CardType.Card2)
		{
			cache_point = point - 49;
		}
		else if(card_type == CardType.CardA)
		{
			cache_point = point - 45;
		}

		GameObject[] point_object = _Point[(int)card_type];
		if(cache_point != -1)
		{
			if(visual)
			{
				StartCoroutine(DoVisual(0.25f, point_object[cache_point]));
			}
			else
			{
				point_object[cache_point].SetActive(true);
			}
		}
	}

	/// <summary>
	/// After the delay the marker scales up from zero and moves in from (0, 0, -100). When the move
	/// ends, iTween calls OnPointComplete on this object with the marker, which punches its scale.
	/// </summary>
	IEnumerator DoVisual(float t, GameObject obj)
	{
		yield return new WaitForSeconds(t);

		obj.SetActive(true);

		iTween.ScaleFrom(obj, Vector3.zero, 0.5f);
		iTween.MoveFrom(obj, iTween.Hash("position", new Vector3(0, 0, -100), "time", 0.75f, "oncomplete", "OnPointComplete", "oncompleteparams", obj, "oncompletetarget", gameObject, "easetype", "easeInBack"));
	}

	public void OnPointComplete(object param)
	{
		GameObject obj = param as GameObject;

		iTween.PunchScale(obj, new Vector3(3.0f, 3.0f, 0f), 0.75f);
	}

	public void Clear(CardType card_type)
	{
		GameObject[] point_object = _Point[(int)card_type];
		for(int i=0; i<point_object.Length; i++)
		{
			point_object[i].SetActive(false);
		}
	}
}
