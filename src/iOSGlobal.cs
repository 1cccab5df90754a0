using UnityEngine;
using System.Runtime.InteropServices;

public class iOSGlobal {
	
	#if UNITY_IPHONE
	// methods imported from the .m file
	[DllImport("__Internal")]
	public static extern void _getCountryCode();
	[DllImport("__Internal")]
	public static extern void _addOneBadge();
	[DllImport("__Internal")]
	public static extern void _substractOneBadge();
	[DllImport("__Internal")]
	public static extern int _getBadgeNumber();
	#endif	

	public static void getCountryCode() {
		#if UNITY_IPHONE
		_getCountryCode();
		#endif
	}
	
	public static void addOneBadge() {
		#if UNITY_IPHONE
		_addOneBadge();
		#endif
	}

	public static void substractOneBadge() {
		#if UNITY_IPHONE
		_substractOneBadge();
		#endif
	}

	public static int getBadgeNumber() {
		int total = 0;
		#if UNITY_IPHONE
		total = _getBadgeNumber();
		#endif
		return total;
	}
	
	public static bool isConnected() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
