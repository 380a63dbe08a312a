using UnityEngine;

/// <summary>
/// Radio stations: E tunes to the next one and Q to the previous one, wrapping at both ends.
/// </summary>
public class RadioController : MonoBehaviour
{
    public static RadioController instance;
    public static event System.Action<int> onStationChanged;

    [System.Serializable]
    public class Station
    {
        public string name;
        public Sprite icon;
    }

    public Station[] stations;
    private int current;

    private void Awake()
    {
        instance = this;
        // Statics survive a scene reload, so listeners of the old scene are dropped here.
        onStationChanged = null;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            SetStation(current + 1);
        }
        else if (Input.GetKeyDown(KeyCode.Q))
        {
            SetStation(current - 1);
        }
    }

    public void SetStation(int station)
    {
        current = (station + stations.Length) % stations.Length;

        if (onStationChanged != null)
        {
            onStationChanged(current);
        }
    }
}
