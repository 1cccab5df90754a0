using UnityEngine;

public class CheatComponent : MonoBehaviour {

	float lastCheatTap = 0;
	public bool unlockAll = false;

	public GameObject[] objectToEnable;

	void Start()
	{
		RefreshObjects();
	}

	public void CheatTap()
	{
		if(lastCheatTap > Time.unscaledTime - 0.5f)
		{
			unlockAll = ! unlockAll;
			if(unlockAll)
			{
				#if UNITY_EDITOR
				new PopupDescriptor("Rework delle statistiche per classe", "Ahi ahi! Ora l'hai attivato, spegnilo prima di cliccare su PLAY :O", "Cheat Cheat!", null).Show();
				#endif
			}
			RefreshObjects();
			lastCheatTap = 0;
		}
		else
		{
			lastCheatTap = Time.unscaledTime;
		}
	}

	public void RefreshObjects()
	{
		foreach(GameObject go in objectToEnable)
		{
			go.SetActive(unlockAll);
		}
	}


}
