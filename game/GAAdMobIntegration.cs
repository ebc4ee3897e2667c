/*
 * Declares an empty class; it has no fields or methods.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class GAAdMobIntegration
{
}
