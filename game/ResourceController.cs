/*
 * Assembles a layered Spine character from addressable prefabs and tells a caller once the
 * assembly has finished. Build clears the seventeen readiness flags and the five-slot animation
 * array, starts a per-frame poll over those flags, and then runs Generate. Generate waits for the
 * body layer, starts the sixteen other layer loads side by side, and rescales the collider. Each
 * layer load formats a prefab path from prefabPart, waits on Addressables, marks its flag, and
 * instantiates the prefab under the view. It then sets a sorting order, binds a BoneFollower to
 * the body's renderer and stores the result on capooView. The loads write isReady and the poll
 * reads it; bodyRenderer is written by the body load and read by the loads that follow bones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NORNERIO.Table;
using Sirenix.OdinInspector;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Events;

/// <summary>
/// Builds a character from up to seventeen layer prefabs and reports through a callback once every
/// layer has finished loading or been skipped.
/// </summary>
public class ResourceController : MonoBehaviour
{
    /// <summary>
    /// Must equal the number of Type members, because isReady is sized from it and indexed by
    /// (int)Type.
    /// </summary>
    private int typeCount = 17;
    /// <summary>
    /// Each value doubles as the slot in isReady, so members cannot be reordered or removed without
    /// changing typeCount.
    /// </summary>
    public enum Type
    {
        body = 0,
        efx_bot,
        capoo_acc_bot,
        face,
        face_decoration,
        hat,
        clothes,
        back,
        right_hand_item,
        mood,
        capoo_acc_body,
        capoo_acc_top,
        efx_top,
        efx_appears,
        talk,
        food,
        /// <summary>
        /// poo has the value 16, the last slot, so isReady needs 17 entries, which matches
        /// typeCount.
        /// </summary>
        poo
    }

    [SerializeField] private CapooController capooController;
    /// <summary>
    /// Receives almost every instantiated layer as a child, and each layer case fills its own field
    /// or skeletonAnimations slot here; talk is the one layer parented elsewhere.
    /// </summary>
    public CapooView capooView;

    /// <summary>
    /// One flag per Type; a slot is set after the load attempt ends, whether or not the prefab was
    /// found.
    /// </summary>
    [SerializeField] private bool[] isReady;
    /// <summary>
    /// Recomputed from scratch on each poll pass and read only within that pass.
    /// </summary>
    private bool isAllReady = false;

    /// <summary>
    /// Left unchanged when the body name is empty or its prefab fails to load, so later layers bind
    /// to whatever value it already held, which is null on a first build.
    /// </summary>
    public SkeletonRenderer bodyRenderer { get; set; }

    [Title("Common")]
    private string prefabPart = "Assets/Art/Prefabs/capoo/{0}/{1}.prefab";

    /// <summary>
    /// Loads one layer, parents it under the view, sets its draw order and attaches it to a bone of
    /// the body skeleton.
    /// </summary>
    private IEnumerator _LoadResource(Type t, CapooInfo _capooInfo, bool _isCollection = false)
    {
        // The enum value is used directly as the readiness slot, so body marks isReady[0] and poo
        // marks isReady[16].
        int index = (int)t;
        GameObject obj;
        // Each call starts from the unformatted template, so formatting here never affects another
        // layer's path.
        var prefabName = prefabPart;
        // A null info still marks the slot ready so the readiness poll can finish.
        if (_capooInfo == null)
        {
            isReady[index] = true;
            yield break;
        }
        // Every case follows the same pattern: load, mark ready, return early if nothing was
        // loaded, instantiate, set a sorting order, bind a bone, and store the result. Only the
        // folder, the order, the bone and the target field differ.
        switch (t)
        {
            case Type.efx_bot:
                prefabName = string.Format(prefabName, "Effect", _capooInfo.efx_bot);
                var loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                // Ready is set right after the load so a missing asset cannot stall the readiness
                // check.
                isReady[index] = true;
                // A failed or missing asset leaves the layer absent, while its readiness slot
                // already counts as done.
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                // Parenting under the view makes the layer move and scale together with the other
                // parts.
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                // Sorting orders stack the layers: 0 bottom effect, 2 bottom accessory, 5 or 15
                // back, 10 body, 15 face, 20 clothes, 30 hat, 35 mask, 40 prop, 50 mood, 55 and 58
                // accessories, 60 top effect, 70 appear effect, 80 talk, 90 poo, 100 food.
                obj.GetComponent<MeshRenderer>().sortingOrder = 0;
                // The prefab must contain at least one BoneFollower in its hierarchy; the first
                // one found is the one bound to the body.
                var boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                // bodyRenderer is set only by the body layer, which Generate finishes before
                // starting this one.
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "root";
                // Slot 3 of skeletonAnimations holds the bottom effect; Build recreates this array
                // before every load.
                capooView.skeletonAnimations[3] = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.face:
                // An empty part name means the character has no such layer; the slot is marked
                // ready without loading.
                if (string.IsNullOrEmpty(_capooInfo.face))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "Face", _capooInfo.face);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                // Face shares order 15 with a back part that draws in front of the body, so these
                // two tie in draw order.
                obj.GetComponent<MeshRenderer>().sortingOrder = 15;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "body_face_root";
                // The second follower tracks a bone on the face's own skeleton instead of the
                // body.
                boneFollowers[1].skeletonRenderer = obj.GetComponent<SkeletonRenderer>();
                boneFollowers[1].boneName = "body_face";
                // Slot 0 of skeletonAnimations holds the face animation.
                capooView.skeletonAnimations[0] = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.face_decoration:
                if (string.IsNullOrEmpty(_capooInfo.face_decoration))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "Mask", _capooInfo.face_decoration);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }

                obj.GetComponent<MeshRenderer>().sortingOrder = 35;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "mask";
                // The mask is kept both as an animation and as a GameObject, so the view can drive
                // its animation and toggle the object.
                capooView.maskAnimation = obj.GetComponent<SkeletonAnimation>();
                capooView.maskObject = obj;
                break;
            case Type.hat:
                if (string.IsNullOrEmpty(_capooInfo.hat))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "Hat", _capooInfo.hat);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                // From here on, the slot is marked ready before the prefab is instantiated,
                // following the same order as every other case.
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                // Order 30 puts the hat above the clothes at 20 and below the mask at 35.
                obj.GetComponent<MeshRenderer>().sortingOrder = 30;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "hat";
                // For this id the hat prefab is stored as the dizzy object, not as the regular
                // hat.
                if (_capooInfo.id == "capoo_001")
                {
                    capooView.originalCapooDizzyObjectAnimation = obj.GetComponent<SkeletonAnimation>();
                    capooView.originalCapooDizzyObject = obj;
                }
                else
                {
                    capooView.hatAnimation = obj.GetComponent<SkeletonAnimation>();
                    // Only non-matching ids fill hatObject, so for the matching id hatObject is
                    // not set by this load.
                    capooView.hatObject = obj;
                }

                break;
            case Type.clothes:
                if (string.IsNullOrEmpty(_capooInfo.clothes))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "Clothes", _capooInfo.clothes);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                obj.GetComponent<MeshRenderer>().sortingOrder = 20;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                // The clothes bind to a body bone of the same name; most layers use a named bone
                // on the body in this way.
                boneFollowers[0].boneName = "clothes";
                capooView.clothesAnimation = obj.GetComponent<SkeletonAnimation>();
                capooView.clothesObject = obj;
                break;
            case Type.back:
                if (string.IsNullOrEmpty(_capooInfo.back))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "Back", _capooInfo.back);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                // A back_hierarchy of "1" draws the back part at 15, in front of the body at 10;
                // any other value draws it at 5, behind.
                if (_capooInfo.back_hierarchy == "1")
                {
                    obj.GetComponent<MeshRenderer>().sortingOrder = 15;
                }
                else
                {
                    // Any value other than exactly "1", including null or empty, falls through to
                    // this case.
                    obj.GetComponent<MeshRenderer>().sortingOrder = 5;
                }
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "back";
                capooView.backAnimation = obj.GetComponent<SkeletonAnimation>();
                capooView.backObject = obj;
                break;
            case Type.right_hand_item:
                if (string.IsNullOrEmpty(_capooInfo.right_hand_item))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "Props", _capooInfo.right_hand_item);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                obj.GetComponent<MeshRenderer>().sortingOrder = 40;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                // The prop follows the body's right-hand bone "prop_r" and draws at 40, above mask
                // and hat.
                boneFollowers[0].boneName = "prop_r";
                capooView.propAnimation = obj.GetComponent<SkeletonAnimation>();
                capooView.propObject = obj;
                break;
            // The body has no BoneFollower binding, because it is the skeleton that the other
            // layers follow.
            case Type.body:
                if (string.IsNullOrEmpty(_capooInfo.body))
                {
                    isReady[index] = true;
                    yield break;
                }

                prefabName = string.Format(prefabName, "Body", _capooInfo.body);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }

                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }

                // Stored before any other layer starts, since every later layer follows bones on
                // this renderer.
                bodyRenderer = obj.GetComponent<SkeletonRenderer>();
                obj.GetComponent<MeshRenderer>().sortingOrder = 10;
                // Assigned only after a successful instantiate, so a missing body leaves
                // capooView.body unchanged.
                capooView.body = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.mood:
                // mood, efx_top, efx_appears, talk, food and poo have no empty-name check, so an
                // empty name still triggers a load attempt.
                prefabName = string.Format(prefabName, "Effect", _capooInfo.mood);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }

                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }

                obj.GetComponent<MeshRenderer>().sortingOrder = 50;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                // The mood layer and the capoo_acc_body layer both follow the "body_mood" bone,
                // and they draw at 50 and 55.
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "body_mood";
                // Slot 1 of skeletonAnimations holds the mood animation.
                capooView.skeletonAnimations[1] = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.capoo_acc_bot:
                if (string.IsNullOrEmpty(_capooInfo.capoo_acc_bot))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "AccBot", _capooInfo.capoo_acc_bot);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                // Order 2 places this accessory just above the bottom effect at 0 and under the
                // back and body.
                obj.GetComponent<MeshRenderer>().sortingOrder = 2;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "root";
                capooView.accBotObjectAnimation = obj.GetComponent<SkeletonAnimation>();
                capooView.accBotObject = obj;
                break;
            case Type.capoo_acc_body:
                if (string.IsNullOrEmpty(_capooInfo.capoo_acc_body))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "AccBody", _capooInfo.capoo_acc_body);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                obj.GetComponent<MeshRenderer>().sortingOrder = 55;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "body_mood";
                capooView.accBodyObjectAnimation = obj.GetComponent<SkeletonAnimation>();
                capooView.accBodyObject = obj;
                break;
            case Type.capoo_acc_top:
                if (string.IsNullOrEmpty(_capooInfo.capoo_acc_top))
                {
                    isReady[index] = true;
                    yield break;
                }
                prefabName = string.Format(prefabName, "AccTop", _capooInfo.capoo_acc_top);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                // Order 58 keeps the top accessory above the body accessory at 55 and below the
                // top effect at 60.
                obj.GetComponent<MeshRenderer>().sortingOrder = 58;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "root";
                capooView.accTopObjectAnimation = obj.GetComponent<SkeletonAnimation>();
                capooView.accTopObject = obj;
                break;
            case Type.efx_top:
                prefabName = string.Format(prefabName, "Effect", _capooInfo.efx_top);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                obj.GetComponent<MeshRenderer>().sortingOrder = 60;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "root";
                // Slot 2 of skeletonAnimations holds the top effect.
                capooView.skeletonAnimations[2] = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.efx_appears:
                prefabName = string.Format(prefabName, "Effect", _capooInfo.efx_appears);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                obj.GetComponent<MeshRenderer>().sortingOrder = 70;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "root";
                // The appear effect is stored in its own view field rather than in the
                // skeletonAnimations array.
                capooView.specialEffectAnimation = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.talk:
                prefabName = string.Format(prefabName, "Dialog", _capooInfo.talk);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                // The speech bubble is parented to this controller, not the view, so it does not
                // move with view transforms.
                obj = Instantiate(loadHandle.Result, transform);
                if (obj == null)
                {
                    yield break;
                }
                // Order 80 draws the bubble above all the effects and accessories, and below poo
                // and food.
                obj.GetComponent<MeshRenderer>().sortingOrder = 80;
                // Only in collection mode does the bubble follow the body's "talk" bone; otherwise
                // it keeps its prefab position.
                if (_isCollection)
                {
                    boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                    boneFollowers[0].skeletonRenderer = bodyRenderer;
                    boneFollowers[0].boneName = "talk";
                }
                // Slot 4 of skeletonAnimations holds the talk animation, and it is filled whether
                // or not the bubble follows a bone.
                capooView.skeletonAnimations[4] = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.food:
                prefabName = string.Format(prefabName, "Effect", _capooInfo.food);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                // Food has the highest order of all the layers, 100, so it draws on top of
                // everything else here.
                obj.GetComponent<MeshRenderer>().sortingOrder = 100;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "root";
                capooView.foodObjectAnimation = obj.GetComponent<SkeletonAnimation>();
                break;
            case Type.poo:
                prefabName = string.Format(prefabName, "Effect", _capooInfo.poo);
                loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
                yield return loadHandle;
                isReady[index] = true;
                if (loadHandle.Result == null)
                {
                    yield break;
                }
                obj = Instantiate(loadHandle.Result, capooView.transform);
                if (obj == null)
                {
                    yield break;
                }
                obj.GetComponent<MeshRenderer>().sortingOrder = 90;
                boneFollowers = obj.GetComponentsInChildren<BoneFollower>();
                boneFollowers[0].skeletonRenderer = bodyRenderer;
                boneFollowers[0].boneName = "root";
                // Poo is stored only as an animation; no GameObject field is set for it.
                capooView.pooObjectAnimation = obj.GetComponent<SkeletonAnimation>();
                break;
        }
    }

    /// <summary>
    /// Optional: when it is left unassigned, the collider step in Generate does nothing.
    /// </summary>
    public CapsuleCollider2D Collider;
    /// <summary>
    /// The body must load first; the other layers then start together without waiting for each
    /// other.
    /// </summary>
    private IEnumerator Generate(CapooInfo _capooInfo, bool _isCollection = false)
    {
        // Yielding the started coroutine suspends Generate until the body coroutine ends, whether
        // the body loaded, was skipped or was missing.
        yield return StartCoroutine(_LoadResource(Type.body, _capooInfo));
        // These calls are not awaited; each runs until its first yield and then continues
        // independently, so their finishing order is not fixed.
        StartCoroutine(_LoadResource(Type.efx_bot, _capooInfo));
        StartCoroutine(_LoadResource(Type.face, _capooInfo));
        StartCoroutine(_LoadResource(Type.face_decoration, _capooInfo));
        StartCoroutine(_LoadResource(Type.hat, _capooInfo));
        StartCoroutine(_LoadResource(Type.clothes, _capooInfo));
        StartCoroutine(_LoadResource(Type.back, _capooInfo));
        StartCoroutine(_LoadResource(Type.right_hand_item, _capooInfo));
        StartCoroutine(_LoadResource(Type.mood, _capooInfo));
        StartCoroutine(_LoadResource(Type.capoo_acc_bot, _capooInfo));
        StartCoroutine(_LoadResource(Type.capoo_acc_body, _capooInfo));
        StartCoroutine(_LoadResource(Type.capoo_acc_top, _capooInfo));
        StartCoroutine(_LoadResource(Type.efx_top, _capooInfo));
        StartCoroutine(_LoadResource(Type.efx_appears, _capooInfo));
        // Only the talk layer receives the collection flag; every other layer uses the default
        // false.
        StartCoroutine(_LoadResource(Type.talk, _capooInfo, _isCollection));
        StartCoroutine(_LoadResource(Type.food, _capooInfo));
        StartCoroutine(_LoadResource(Type.poo, _capooInfo));
        // The collider is scaled by collider_Adjust, e.g. size (1, 2) with "1.5" becomes (1.5, 3);
        // a value that fails to parse, or equals 1, leaves it unchanged.
        if (float.TryParse(_capooInfo.collider_Adjust, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var colliderScale))
        {
            // The comparison is exact, so "1" or "1.0" both parse to 1 and skip the resize.
            if (!colliderScale.Equals(1f)&&Collider!=null)
            {
                // This multiplies the current size, so running Build twice on one instance applies
                // the factor again.
                var colliderSize = new Vector2(Collider.size.x * colliderScale, Collider.size.y * colliderScale);
                Collider.size = colliderSize;
            }
        }
        
    }

    /// <summary>
    /// Holds the Coroutine from the most recent CheckAllPartGenerate call; each new poll step
    /// overwrites it.
    /// </summary>
    private Coroutine checkCoroutine;
    /// <summary>
    /// Polls isReady once per frame and fires the callback the first frame every slot is true.
    /// </summary>
    private IEnumerator _CheckAllPartGenerate(UnityEngine.Events.UnityAction action)
    {
        // The flag starts out true and is cleared by the first slot still false; the scan stops at
        // that slot.
        isAllReady = true;
        for (int i = 0; i < isReady.Length; i++)
        {
            if (!isReady[i])
            {
                isAllReady = false;
                break;
            }
        }
        if (isAllReady)
        {
            // The callback is optional; with null, the poll still stops once every slot is ready.
            action?.Invoke();
            StopCoroutine(checkCoroutine);
            yield break;
        }
        // Waits one frame before checking again, so loads that are still pending get time to
        // finish.
        yield return null;
        // Each frame that is not ready starts a new polling coroutine, which replaces checkCoroutine.
        CheckAllPartGenerate(action);
    }

    /// <summary>
    /// Each call starts its own polling chain, and the chain ends only when every readiness slot is
    /// true.
    /// </summary>
    public void CheckAllPartGenerate(UnityAction action)
    {
        checkCoroutine = StartCoroutine(_CheckAllPartGenerate(action));
    }
    /// <summary>
    /// Resets readiness and animation slots before starting the poll and the load, so the poll
    /// cannot see the old flags.
    /// </summary>
    [Button]
    public void Build(CapooInfo _capooGenerate, bool _isCollection = false, UnityAction callback = null)
    {
        // A fresh array of seventeen false values, so readiness from a previous build cannot carry
        // over.
        isReady = new bool[typeCount];
        // Five slots: 0 face, 1 mood, 2 top effect, 3 bottom effect, 4 talk.
        capooView.skeletonAnimations = new SkeletonAnimation[5];
        // The poll's first check runs at once and finds every slot false, so the callback cannot
        // fire before Generate starts.
        CheckAllPartGenerate(callback);
        // Loads start after the poll, and the poll can complete only once each of the seventeen
        // loads has set its slot.
        StartCoroutine(Generate(_capooGenerate, _isCollection));
    }
    public void OnDestroy()
    {
        // Stops pending loads and polls so none touch this object once it is destroyed.
        StopAllCoroutines();
    }
}
