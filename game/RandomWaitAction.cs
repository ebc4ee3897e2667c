/*
 * Waits a random number of seconds between range.x and range.y, between OnStart and OnEnd.
 */
using UnityEngine;
using System.Collections;

class RandomWaitAction : BaseAction
{
    public Vector2 range = new Vector2(0, 1f);
    public override IEnumerator Run()
    {
        OnStart();
        yield return new WaitForSeconds(Random.Range(range.x, range.y));
        OnEnd();
    }
}
