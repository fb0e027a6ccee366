/*
 * Shows the panel and preview for a costume's crash effect and the preview for its object trail,
 * keeping at most one of each active.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostumeSpecialEffectsWindow : MonoBehaviour {

	/// <summary>
	/// Values passed before Awake are kept here and applied once Awake has found the objects.
	/// </summary>
	CrashEffect.Effect lastCE;
	ObjectTrail.Trail lastOT;

	GameObject[] CEPanels;
	GameObject[] CEPreviews;
	GameObject[] OTPreviews;

	void Awake()
	{
		Transform CEParent = GameObject.Find("CrashEffectsPreview").transform;
		CEPreviews = new GameObject[CEParent.childCount];
		CEPanels = new GameObject[CEParent.childCount];
		for( int i = 0; i < CEParent.childCount; i++ ) {
			// Child i belongs to enum value i+1 and is found by that value's name, so value 0 has
			// no child.
			var CEName = ((CrashEffect.Effect)(i + 1)).ToString();
			CEPreviews[i] = CEParent.Find(CEName).gameObject;
			CEPanels[i] = transform.Find(CEName).gameObject;
		}

		Transform OTParent = GameObject.Find("ObjectTrailPreview").transform;
		OTPreviews = new GameObject[OTParent.childCount];
		for( int i = 0; i < OTParent.childCount; i++ ) {
			var OTName = ((ObjectTrail.Trail)(i + 1)).ToString();
			OTPreviews[i] = OTParent.Find(OTName).gameObject;
		}

		SetCrashEffect( lastCE );
		SetObjectTrail( lastOT );

		bInited = true;
	}

	/// <summary>
	/// A value of 0 matches no index and hides every panel and preview.
	/// </summary>
	void SetCrashEffect( CrashEffect.Effect CE ) {
		for( int i = 0; i < CEPreviews.Length; i++ ) {
			bool isElementActive = i == ((int)CE)-1;
			CEPanels[i].SetActive( isElementActive );
			CEPreviews[i].SetActive( isElementActive );
		}
		lastCE = CE;
	}

	void SetObjectTrail( ObjectTrail.Trail OT ) {
		for( int i = 0; i < OTPreviews.Length; i++ ) {
			bool isElementActive = i == ((int)OT)-1;
			OTPreviews[i].SetActive( isElementActive );
		}
		lastOT = OT;
	}

	bool bInited;
	/// <summary>
	/// Before Awake this only records the values; afterwards it redraws only what changed.
	/// </summary>
	public void UpdateState( CrashEffect.Effect CE, ObjectTrail.Trail OT ) {
		if( !bInited ) {
			lastCE = CE;
			lastOT = OT;
		} else {

			if( CE != lastCE ) {
				SetCrashEffect(CE);
			}
			if( OT != lastOT ) {
				SetObjectTrail(OT);
			}
		}
	}
}
