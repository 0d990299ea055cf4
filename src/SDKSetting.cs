/*
 * ScriptableObject that holds ad network IDs and in-app product ID lists; InAppManager loads it
 * from Resources and registers both product arrays.
 */
using UnityEngine;

public class SDKSetting : ScriptableObject {

	//	Admob
	public string Admob_Banner_ID;
    public string Admob_Big_Banner_ID;
	public string Admob_Interstitial_ID;
	
	//	Adcolony
	public string Adcolony_App_ID;
    public string[] Adcolony_ZONE_IDs;
	
	//	Vungle
	public string Vungle_Adroid_App_ID;
	public string Vungle_IOS_App_ID;
	
	//	unity
	public string unity_placement_ID;

	//	inapp
	public string[] inapp_consumable_IDs;
	public string[] inapp_not_consumable_IDs;

}
