using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NORNERIO.Table;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The desktop character's view: the tutorial view, with the parts a built character adds (mask, clothes,
/// prop, accessories) and the actions of the CapooAction table (the hit on pause, the dizzy actions).
/// </summary>
public class CapooView : CapooViewTutorial
{
    public SkeletonAnimation maskAnimation;
    public GameObject maskObject;
    public SkeletonAnimation clothesAnimation;
    public GameObject clothesObject;
    public SkeletonAnimation propAnimation;
    public GameObject propObject;
    public SkeletonAnimation accBotObjectAnimation;
    public GameObject accBotObject;
    public SkeletonAnimation accBodyObjectAnimation;
    public GameObject accBodyObject;
    public SkeletonAnimation accTopObjectAnimation;
    public GameObject accTopObject;

    /// <summary>Told the name of each table action played, with a count of 1.</summary>
    public Action<string, float> OnAnimationPlay;

    IEnumerable<SkeletonAnimation> DisplayParts
    {
        get
        {
            return new[] { hatAnimation, backAnimation, maskAnimation, clothesAnimation, propAnimation,
                accBotObjectAnimation, accBodyObjectAnimation, accTopObjectAnimation }.Where(p => p != null);
        }
    }

    /// <summary>On pause plays the controller's hitAnimation from the table; every other status as the tutorial view.</summary>
    public new void PlayAnimation(CapooStatus status)
    {
        if (status == CapooStatus.pause)
        {
            TakeAction(controller.hitAnimation, out var names, out var loops);
            SetAnimation(names, loops);
        }
        else
            base.PlayAnimation(status);
    }

    /// <summary>A random action of the table whose name contains the key.</summary>
    public string GetRandomAnimation(CapooActionNameKey key)
    {
        var names = CapooActionHelper.GetByKey(key.ToString());
        return names[UnityEngine.Random.Range(0, names.Count)];
    }

    public IEnumerator BasicDizzy(string actionName, bool isOriginal = false)
    {
        PlayCapooSound(SoundRef.Push);
        TakeAction(actionName, out var names, out var loops);
        yield return BasicDizzyCommon(names, loops, isOriginal);
    }

    /// <summary>Reads the body, face, mood, top effect, bottom effect and talk tracks of a table action, and reports its play.</summary>
    void TakeAction(string actionName, out string[] names, out bool[] loops)
    {
        var action = CapooActionHelper.GetByID(actionName);
        names = new[] { action.body, action.face, action.mood, action.effectTop, action.effectBot, action.talk };
        loops = new[] { action.body_loop, action.face_loop, action.mood_loop, action.effectTop_loop, action.effectBot_loop, action.talk_loop };
        OnAnimationPlay?.Invoke(actionName, 1);
    }

    /// <summary>The worn parts play their display animation.</summary>
    public void PlayAnimationObjects()
    {
        foreach (var part in DisplayParts)
            part.state.SetAnimation(0, displayAnimationName, true);
    }

    public new void HideAllDisplayItems()
    {
        base.HideAllDisplayItems();
        foreach (var part in DisplayParts)
            part.gameObject.SetActive(false);
    }

    /// <summary>
    /// A still figure for the collection: body, face and worn parts drawn, mood, effects and talk hidden.
    /// </summary>
    public void DisplayCapooView(string collectID)
    {
        foreach (var part in DisplayParts.Concat(new[] { body, skeletonAnimations[0] }).Where(p => p != null))
            part.GetComponent<MeshRenderer>().enabled = true;
        for (int i = 1; i < skeletonAnimations.Length; i++)
            if (skeletonAnimations[i] != null)
                skeletonAnimations[i].AnimationName = hideAllAnimationName;
        PlayAnimationObjects();
    }
}
