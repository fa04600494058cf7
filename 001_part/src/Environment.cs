/*
 * Loads one of two environment models (variant A or B, chosen by the task manager's environment
 * index) plus a matching shadow model, and keeps both in static fields. The platform check decides
 * which model set is used and how lighting is set up. Unload, Shadow_Fade and Shadow_Reset act on
 * these fields, so Load must run first.
 */
using UnityEngine;

[System.Serializable]
public class Environment : MonoBehaviour
{
	public static GameObject ENVIRO;
	public static GameObject ENVIROShad;

	public Environment() {}

	public static void Load()
	{
		GameObject appController = null;
		TaskManagerScript tms = null;

		appController = GameObject.Find("ApplicationController");
		if (appController)
			tms = (TaskManagerScript)appController.GetComponent(typeof(TaskManagerScript));

		// Get a reference to the environment light.
		var environmentLight = GameObject.Find("Directional light");

		// Platforms other than the four listed get the _LM models and keep the directional light.
		if((SysInfoLibPlugin.SI_GetPlatform() != (int)SI_PLATFORM.APPLE_II)
			&& (SysInfoLibPlugin.SI_GetPlatform() != (int)SI_PLATFORM.IPAD_1)
			&& (SysInfoLibPlugin.SI_GetPlatform() != (int)SI_PLATFORM.IPHONE_4RETINA)
			&& (SysInfoLibPlugin.SI_GetPlatform() != (int)SI_PLATFORM.IPHONE)){
			// Any nonzero index picks variant B; only zero picks A.
			if(tms.GetEnvironmentIndex() != 0){
				ENVIRO = (GameObject)Instantiate(Resources.Load("models/Enviro_B_LM"),new Vector3(0,-0.01f,0), Quaternion.identity);
				StaticBatchingUtility.Combine(ENVIRO);
				ENVIROShad = (GameObject)Instantiate(Resources.Load("models/Env_B_LM_Shad"),new Vector3(0,-0.04f,0), Quaternion.identity);
				environmentLight.transform.rotation = Quaternion.Euler(33.61964f,310,324.6f);
			}
			else{
				ENVIRO = (GameObject)Instantiate(Resources.Load("models/Enviro_A_LM"),new Vector3(0,-0.01f,0), Quaternion.identity);
				StaticBatchingUtility.Combine(ENVIRO);
				ENVIROShad = (GameObject)Instantiate(Resources.Load("models/Env_A_LM_Shad"),new Vector3(0,-0.04f,0), Quaternion.identity);
			}
		}else{
			if(tms.GetEnvironmentIndex() != 0){
				ENVIRO = (GameObject)Instantiate(Resources.Load("models/Enviro_B"));
				StaticBatchingUtility.Combine(ENVIRO);
				ENVIROShad = (GameObject)Instantiate(Resources.Load("models/Env_B_Shad"),new Vector3(0,0.01f,0), Quaternion.identity);
				environmentLight.transform.rotation = Quaternion.Euler(33.61964f,30,324.6f);
			}else{
				ENVIRO = (GameObject)Instantiate(Resources.Load("models/Enviro_A"));
				StaticBatchingUtility.Combine(ENVIRO);
				ENVIROShad = (GameObject)Instantiate(Resources.Load("models/Env_A_Shad"),new Vector3(0,0.01f,0), Quaternion.identity);
			}
			environmentLight = GameObject.Find("CamLight");
			// On this branch CamLight is switched off and ambient light is raised instead.
			environmentLight.active = false;
			Color ambient = RenderSettings.ambientLight;
			// Each channel is scaled from its current value, so 0.2 becomes 0.7.
			ambient.r *= 3.5f;
			ambient.g *= 3.5f;
			ambient.b *= 3.5f;
			RenderSettings.ambientLight = ambient;
		}
	}

	public static void Unload()
	{
		Destroy(ENVIROShad);
		// Nulling the fields makes the guards in Shadow_Fade and Shadow_Reset skip later calls.
		ENVIROShad = null;
		Destroy(ENVIRO);
		ENVIRO = null;
	}

	public static void Shadow_Fade()
	{
		if(ENVIROShad)
			ENVIROShad.renderer.material.color = Color.Lerp(ENVIROShad.renderer.material.color,Color.white,0.03f);
	}

	public static void Shadow_Reset()
	{
		if(ENVIROShad)
			ENVIROShad.renderer.material.color = Color.black;
	}
}
