/*
 * Shows the current radio station's icon and name, with the previous and next stations' icons on
 * either side. It copies icons and names from RadioController.instance in Start and refreshes on
 * RadioController.onStationChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRadio : MonoBehaviour 
{
	Image[] images;
	Text text;
	Sprite[] stationIcons;
	string[] stationNames;

	void Start()
	{
		RadioController.onStationChanged += OnStationChanged;

		// Copied once, so stations added later are not shown.
		stationIcons = new Sprite[RadioController.instance.stations.Length];
		stationNames = new string[stationIcons.Length];

		for(int i = 0; i < stationIcons.Length; i++)
		{
			stationIcons[i] = RadioController.instance.stations[i].icon;
			stationNames[i] = RadioController.instance.stations[i].name;
		}
			
		// Takes the Images in hierarchy order. Indexes 0, 1 and 2 are the previous, current and
		// next slots, so at least three are needed.
		images = GetComponentsInChildren<Image>();
		text = GetComponentInChildren<Text>();
	}

	void OnDestroy()
	{
		RadioController.onStationChanged -= OnStationChanged;
	}

	/// <summary>
	/// Wraps both neighbours: with 3 stations, station 0 shows 2 on the left and 1 on the right.
	/// </summary>
	void OnStationChanged(int station)
	{
		int tempIndex = station - 1;

		if(tempIndex < 0)
			tempIndex = stationNames.Length - 1;

		images[0].sprite = stationIcons[tempIndex];
		tempIndex = station + 1;

		if(tempIndex >= stationNames.Length)
			tempIndex = 0;

		images[2].sprite = stationIcons[tempIndex];
		images[1].sprite = stationIcons[station];
		// station must be a valid index into the copied arrays.
		text.text = stationNames[station];
	}
}
