/*
 * Plain data holder with one launch flag that starts out true.
 */
using UnityEngine;

public class GameInfo
{
    public bool firstTimeLaunching = true;
}
