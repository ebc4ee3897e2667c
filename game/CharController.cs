/*
 * Chooses the Spine animations for a character each frame and faces it along its path. While the
 * Movement's move operation reports moving, Update works out an angle from this transform toward
 * the agent's destination, sets the walk animation for capStatus, and mirrors the skeleton with
 * Turn. Otherwise it sets idle, mood-bubble and top-effect animations and the two dialog objects
 * for capStatus. Start toggles the dress attachments once and keeps the NavMeshAgent from rotating
 * the transform. GetTarget hands out the first listed target's PosProvider, which ChaseAction
 * moves toward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using AK.Spine;
using Sirenix.OdinInspector;
using Spine.Unity;
using AK.AI;

public class CharController : MonoBehaviour
{
    #region  enum


    /// <summary>
    /// Read by the idle and walk switches below; Stunned matches a case in both but changes
    /// nothing, so the animations already playing continue.
    /// </summary>
    public enum CapStatus
    {
        Normal,  //正常
        Happy,   //开心
        Stunned,//晕厥
        Hot,     //发热
        Count,
    }

    public enum CapType
    {
        Player,   //玩家
        Friend,   //小伙伴
        Count,
    }
    /// <summary>
    /// D is set to 4, so the value 3 is skipped; F becomes 5 and Count 6.
    /// </summary>
    public enum LevelStatus
    {
        A,  
        B,
        C,
        D = 4,
        F,
        Count,
    }

    #endregion
    #region Quaternion
    /// <summary>
    /// Identity is one facing; the quaternion (0, 1, 0, 0) is a 180 degree turn about Y, which
    /// mirrors the skeleton to the other side.
    /// </summary>
    Quaternion left = Quaternion.identity;
    Quaternion right = new Quaternion(0, 1, 0, 0);
    #endregion
    #region Anim_bubble
    private string sweat_hotAnim = "sweat_hot"; 
    private string sweat_runAnim = "sweat_run";
    private string sweat_sprintAnim = "sweat_sprint";
    private string hide_allAnim = "hide_all";
    #endregion
    public string air_exhaleAnim = "air_exhale";

    #region Anim_efx_top
    private string flower_refreshingAnim = "flower_refreshing";
    private string fumes_hotAnim = "fumes_hot";
    private string speed_sprintAnim = "speed_sprint";
    #endregion

    public string star_out_478Anim = "star_out_478";

    #region Anim_efx_bottom
    private string fire_sprintAnim = "fire_sprint";
    #endregion
    //---------------------- skeleton ---------------
    [SerializeField] private bool isPrototypeLeft;              //基础动作角色朝向
    [Title("Spine_Basic")]    
    [SerializeField] private bool isDress;
    [SerializeField] public SkeletonAnimation skeletonAnimation;
    [SerializeField] private SpineAtlasAsset[] atlasAssets;     //图集                                                        
    [SerializeField] [SpineAnimation()] private string walkAnim_basic;//基础
    [SerializeField] [SpineAnimation()] private string walkAnim_hot;
    [SerializeField] [SpineAnimation()] private string walkAnim_refreshing;//清爽   
    [SerializeField] [SpineAnimation()] private string runAnim;//跑
    [SerializeField] [SpineAnimation()] private string sprintAnim;//冲刺
    [SerializeField] [SpineAnimation()] public string exhaleAnim;//空气哈气
    [SerializeField] [SpineAnimation()] public string out_478Anim;
    [SerializeField] [SpineAnimation()] private string idle_basicAnim;//基础
    [SerializeField] [SpineAnimation()] private string idle_happyAnim;
    [SerializeField] [SpineAnimation()] private string idle_hotAnim;//不舒服
    [SerializeField] [SpineAnimation()] private string idle_refreshingAnim;//清爽
    [SerializeField] [SpineAnimation()] private string idle_stunnedAnim;
    [SerializeField] [SpineAnimation()] private string attackAnim;
    [SerializeField] [SpineAnimation()] private string injuredAnim;
    //---------------------- Mood ---------------
    [Title("Spine_Mood")]
    [SerializeField] private SkeletonAnimation moodSkeletonAnimation;
    //---------------------- Effect ---------------
    [Title("Spine_Efx_Top")]
    public SkeletonAnimation efxTopSkeletonAnimation;
    [Title("Spine_Efx_Bottom")]
    public SkeletonAnimation efxBottomSkeletonAnimation;
    //---------------------- Dialog ---------------
    [Title("Dialog")]
    [SerializeField] private GameObject loveDialogObj;
    [SerializeField] private GameObject hotDialogObj;
    //---------------------- Rigidbody ---------------
    [Title("Move")]
    [SerializeField] private Rigidbody rb;
    //move type
    [SerializeField] private int joystickModeIndex;
    //ActionPlayer
    [SerializeField]
    private ActionPlayer actionPlayer;
    #region move/run-parameters
    [SerializeField] private float moveSpeed = 2.5f;
    [SerializeField] private NavMeshAgent myAgent;
    private Vector3 m_Movement;
    [SerializeField] private float angle;
    [SerializeField] private Movement move;
    #endregion
    //---------------------- Find ---------------
    [SerializeField] private List<GameObject> targetList = new List<GameObject>();
    [Title("Find")]
    Vector3 targetPos;
    [SerializeField] private PosProvider _Target;

    //---------------------- Common ---------------
    [Title("Common")]
    public CapType capType;
    public CapStatus capStatus;

    /// <summary>
    /// If the list has entries, the first one's PosProvider replaces the cached _Target; with an
    /// empty list, whatever _Target already holds is returned, which may be null.
    /// </summary>
    public PosProvider GetTarget()
    {
        if (targetList.Count > 0)
        {
            _Target = targetList[0].GetComponent<PosProvider>();
        }
        return _Target;
    } 

    void Start()
    {
        DressUp();
        // With both turned off the agent does not align or rotate the transform, so facing comes
        // only from Turn flipping the skeleton.
        myAgent.updateUpAxis = false;
        myAgent.updateRotation = false;
    }

    /// <summary>
    /// 基础动作可穿戴附件
    /// </summary>
    [Title("DressUp")]
    [Button()]
    public void DressUp()
    {
        // With no atlases it returns before isDress changes, so the toggle state stays as it was.
        if (atlasAssets.Length == 0)
        {
            return;
        }
        // Not dressed: every region name in each atlas is remapped to that atlas's attachment.
        // Dressed: the attachment for each region name is cleared. Each call flips isDress, so
        // repeated calls alternate.
        if(isDress==false)
        {
            for (int j = 0; j < atlasAssets.Length; j++)
            {
                for (int i = 0; i < atlasAssets[j].GetAtlas(false).Regions.Count; i++)
                {
                    skeletonAnimation.skeleton.AttachmentRemapped(atlasAssets[j].GetAtlas().Regions[i].name, atlasAssets[j]);
                }
            }
            isDress = true;
        }
        else
        {
            for (int j = 0; j < atlasAssets.Length; j++)
            {
                for (int i = 0; i < atlasAssets[j].GetAtlas(false).Regions.Count; i++)
                {
                    skeletonAnimation.skeleton.ClearAttachment(atlasAssets[j].GetAtlas().Regions[i].name);
                }
            }
            isDress = false;
        }
        

    }

    /// <summary>
    /// Vector3.Angle gives 0 to 180, so the result lies in 0..180 when dis.x &gt; 0 (heading to
    /// smaller x) and in 180..360 otherwise. Example: from (1,0,0) to (3,0,1), dis = (-2,0,-1),
    /// Angle is about 171.9, and dis.x &lt;= 0 gives about 188.1. The result is also stored in the
    /// angle field, which Update reads.
    /// </summary>
    private float GetTargetAngle(Vector3 _from, Vector3 _to)
    {
        Vector3 dis = _from - _to;
        if (dis.x > 0)
        {
            angle = Vector3.Angle(dis, _to);

        }
        else
        {
            angle = 360 - Vector3.Angle(dis, _to);
        }

        return angle;
    }

    //Spine角色朝向切换
    public Tween Turn(Quaternion q)
    {
        // A zero-duration tween sets the skeleton's local rotation at once.
        return skeletonAnimation.transform.DOLocalRotateQuaternion(q, 0f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Runs every frame while not moving, so AnimationName and the dialog objects are set again
    /// each frame.
    /// </summary>
    void UpdateCharacterIdleAnim()
    {
        //正常的发热判断
        switch (capStatus)
        {
            case CapStatus.Normal:
                skeletonAnimation.AnimationName = idle_basicAnim;
           
                // The hide_all animation on the mood and top-effect skeletons hides their bubble
                // and effect.
                moodSkeletonAnimation.AnimationName = hide_allAnim;
                efxTopSkeletonAnimation.AnimationName = hide_allAnim;
                hotDialogObj.SetActive(false);
                loveDialogObj.SetActive(false);
                break;
            case CapStatus.Happy:  //开心
                skeletonAnimation.AnimationName = idle_refreshingAnim;
                moodSkeletonAnimation.AnimationName = hide_allAnim;

                efxTopSkeletonAnimation.AnimationName = flower_refreshingAnim;
                hotDialogObj.SetActive(false);
                loveDialogObj.SetActive(true);
                break;
            case CapStatus.Hot:   //发热
                skeletonAnimation.AnimationName = idle_hotAnim;
                moodSkeletonAnimation.AnimationName = sweat_hotAnim;

                efxTopSkeletonAnimation.AnimationName = fumes_hotAnim;
                hotDialogObj.SetActive(true);
                loveDialogObj.SetActive(false);

                break;
            case CapStatus.Stunned:  //晕厥           
                break;
        }

    }
    /// <summary>
    /// Only the base skeleton changes here; the mood, effect and dialog objects keep whatever the
    /// idle switch last set.
    /// </summary>
    void UpdateCharacterRunAnim()
    {
        switch (capStatus)
        {
            case CapStatus.Normal:
                skeletonAnimation.AnimationName = walkAnim_basic;
          
                break;
            case CapStatus.Happy:
                skeletonAnimation.AnimationName = walkAnim_refreshing;
             
                break;
            case CapStatus.Hot:
                skeletonAnimation.AnimationName = walkAnim_hot;
            
                break;
            case CapStatus.Stunned:           
                break;
        }
    }
    void Update()
    {
        if (move.moveOp != null && move.moveOp.isMoving)
        {

            // The direction comes from the agent's destination, not its velocity, so the facing
            // points at the end of the path, not along each turn in it.
            GetTargetAngle(this.transform.position, move.agent.destination);
            UpdateCharacterRunAnim();
            //移动方向朝右
            if (angle > 180)
            {
                // Angle above 180 means heading to larger x; left-facing art needs the 180 degree
                // turn and right-facing art the identity.
                if (isPrototypeLeft)
                {
                    Turn(right);
                }
                else
                {
                    Turn(left);
                }
            }
            //移动方向朝左
            else if (angle < 180)
            {
                // At exactly 180 neither branch runs and the facing stays as it was.
                if (isPrototypeLeft)
                {
                    Turn(left);
                }
                else
                {
                    Turn(right);
                }
            }

        }
        else
        {
            UpdateCharacterIdleAnim();
        }
    }
}
