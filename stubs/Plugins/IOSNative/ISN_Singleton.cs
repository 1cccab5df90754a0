// Stand-in for IOS Native's ISN_Singleton<T>: the same MonoBehaviour singleton as SA_Singleton<T>, whose Instance creates its GameObject on first use.
using UnityEngine;

public class ISN_Singleton<T> : SA_Singleton<T> where T : MonoBehaviour
{
}
