/*
 * Serializable type with no members; TestifyTestSettings holds one in its game field.
 */
using System;
using TalmeDor.Dependencies;
using TalmeDor.SessionClasses;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    [System.Serializable]
    public sealed class TestifyGame
    {
    }
}
