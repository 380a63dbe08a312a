/*
 * Empty asset whose instances only serve as keys for currency entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Currency Type", menuName = "DogGunnit/Currency")]
public class CurrencyType : ScriptableObject
{
}
