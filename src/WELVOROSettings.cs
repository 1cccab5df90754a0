/*
 * Holds one compile-time version string that other code can read.
 */
using UnityEngine;
using System;

public class WELVOROSettings
{
    public const String VERSION_NUMBER = "1.5";
}
