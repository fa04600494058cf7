/*
 * Provides static in-app purchase entry points with empty bodies; IsSupported returns 0, so
 * Start's support check always evaluates to false.
 */
using UnityEngine;

public class IAPPlugin : MonoBehaviour 
{
	public static int IsSupported()
	{
		return 0;
	}
	
	public static void RestoreTransactions()
	{

	}
	
	public static void Buy( string sIdentifier )
	{

	}
	
	public static void Refund( string sIdentifier )
	{

	}
	
	public static void RefreshPurchases()
	{

	}
	
	
	public static void Start()
	{
		bool bSupported = ( IsSupported() == 1 );
	}
	
	public static void Update()
	{
	}
	
	
	public static void OnDestroy()
	{
		
	}
}
