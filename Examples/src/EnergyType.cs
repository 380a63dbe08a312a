/*
 * Empty asset whose instances only serve as keys for energy entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Energy Type", menuName = "DogGunnit/Energy")]
public class EnergyType : ScriptableObject
{
}
