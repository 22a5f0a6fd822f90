/*
 * A power-up pickup that grants a shell, iron or magnet buff. InitArgs picks the side, the type
 * (random unless named), the show chance and x. Play may drop the reward at once, either by chance
 * or because the player's current buff rules it out; otherwise it places the reward and enters
 * Start. Update then shows only the model that matches the type and spins it and the outer ring
 * while waiting. After a hit, Update shrinks the reward to zero and removes it. GetHit grants the
 * buff only in the Wait state, taking durations from the selected role's level data.
 */
using UnityEngine;

public class UnitReward : UnitEnemy
{
    // reward types
    public enum RewardType
    {
        Shell,
        Iron,
        Magnet,
    }
    enum UnitStatus
    {
        Idle,
        Start,

        Wait,

        GetHit,

        InDie,
        Die,
    }

    public RewardType type;
    /**
     * models
     */
    public Transform outCircle;
    public Transform[] rewardList;
    public Transform ironRotateTrans;
    public Transform magnetRotateTrans;
    public Transform shellRotateTrans;

    /// <summary>
    /// The outer ring turns this many degrees per second around z.
    /// </summary>
    public float rotateSpeed = 536.7f;
    /// <summary>
    /// This is the scale lost per second while shrinking. Starting from a scale of 1 at 0.6, the
    /// shrink takes about 1.67 seconds.
    /// </summary>
    public float scaleSpeed = 0.6f;
    public float posX = 45f;

    public Vector3 ironRotation = new Vector3(0f, 300f, 0f);
    public Vector3 magnetRotation = new Vector3(0f, 300f, 0f);
    public Vector3 shellRotation = new Vector3(0f, 300f, 0f);

    /// <summary>
    /// The chance, from 0 to 1, that the reward appears. InitArgs defaults it to 1.
    /// </summary>
    public float showPCT;
    private Transform rewardTrans;


    private UnitStatus status;
    private Transform selfTrans;
    	
    public override void Play()
    {
        this.selfTrans = this.transform;
        this.status = UnitStatus.Idle;

        // The float form of Random.Range includes both ends, so a showPCT of 1 always shows the
        // reward. With 0.25, about three rolls in four exceed it and the reward goes to Die
        // without calling base.Play.
        if (Random.Range(0f, 1f) > this.showPCT)
        {
            this.status = UnitStatus.Die;
        }
        else
        {
            GamePlayer player = GamePlayer.Instance;
            switch (this.type)
            {
                // shell
                case RewardType.Shell:
                    // Shell and iron are refused while either one is active. Magnet is refused
                    // only while iron is active, so a magnet can appear during a shell.
                    if (player.playerBuff.inIron || player.playerBuff.inShell)
                    {
                        this.status = UnitStatus.Die;
                    }
                    break;

                // iron
                case RewardType.Iron:
                    if (player.playerBuff.inIron || player.playerBuff.inShell)
                    {
                        this.status = UnitStatus.Die;
                    }
                    break;

                // magnet
                case RewardType.Magnet:
                    if (player.playerBuff.inIron)
                    {
                        this.status = UnitStatus.Die;
                    }
                    break;
            }
            // if can play
            if (this.status != UnitStatus.Die)
            {
                // set position
                Vector3 position = this.transform.localPosition;
                // x is replaced by posX before base.Play runs. y and z stay as they were.
                position.x = this.posX;
                this.transform.localPosition = position;

                // base
                base.Play();
                // next state
                this.status = UnitStatus.Start;
            }

            // For a reward that passed the chance roll, this runs Start now. If a buff check set
            // Die above, it removes the unit in this same call.
            this.Update();
        }
    }

    void Update()
    {
        switch (this.status)
        {
            case UnitStatus.Start:
                // enable collider
                if (base.collider)
                {
                    // This unit uses the 3D collider, not collider2D.
                    base.collider.enabled = true;
                }
                // init model
                for (int i = 0; i < this.rewardList.Length; i++)
                {
                    Transform trans = this.rewardList[i];
                    // The model is chosen by matching a child's name to the enum name, such as
                    // "Magnet" for RewardType.Magnet. If no child matches, every model is hidden
                    // and rewardTrans stays unset.
                    if (trans.name.Equals(this.type.ToString()))
                    {
                        this.rewardTrans = trans;
                        trans.gameObject.SetActive(true);
                    }
                    else
                    {
                        trans.gameObject.SetActive(false);
                    }
                }
                this.outCircle.gameObject.SetActive(true);

                // next state
                this.status = UnitStatus.Wait;
                break;

            case UnitStatus.Wait:
                // rotate
                switch (this.type)
                {
                    case RewardType.Magnet:
                        if (this.magnetRotateTrans)
                        {
                            // The rotation vectors are in degrees per second, applied in world
                            // space.
                            this.magnetRotateTrans.Rotate(this.magnetRotation * Time.deltaTime, Space.World);
                        }
                        break;

                    case RewardType.Iron:
                        if (this.ironRotateTrans)
                        {
                            this.ironRotateTrans.Rotate(this.ironRotation * Time.deltaTime, Space.World);
                        }
                        break;

                    case RewardType.Shell:
                        if (this.shellRotateTrans)
                        {
                            this.shellRotateTrans.Rotate(this.shellRotation * Time.deltaTime, Space.World);
                        }
                        break;
                }
                // outer circle rotate
                if (this.outCircle)
                {
                    this.outCircle.Rotate(0f, 0f, this.rotateSpeed * Time.deltaTime);
                }

                // destroyed
                if (IsOutOfScreen(this.transform))
                {
                    // A reward that leaves the screen without being picked up is removed.
                    this.status = UnitStatus.Die;
                }
                break;

            case UnitStatus.GetHit:
                // next state
                this.status = UnitStatus.InDie;
                break;

            case UnitStatus.InDie:
                // 放缩
                Vector3 scale = this.selfTrans.localScale;
                // Only x is reduced and y is copied from it, so an uneven starting scale becomes
                // uniform on the first frame. z is left unchanged.
                scale.x -= this.scaleSpeed * Time.deltaTime;
                // 对称
                scale.y = scale.x;
                // The scale is clamped at 0 so it never goes negative before removal.
                if (scale.x <= 0f)
                {
                    scale.x = scale.y = 0f;
                    this.status = UnitStatus.Die;
                }
                this.selfTrans.localScale = scale;
                break;

            case UnitStatus.Die:
                // out of screen, destroyed
                SceneBuild.Instance.DestroyUnit(this.transform);
                // next state
                this.status = UnitStatus.Idle;
                break;
        }
    }

    /**
     * events
     */
    public override void GetHit(GamePlayer player)
    {
        // Only a reward in Wait can be taken. Hits during Start, while shrinking or after removal
        // do nothing, and the buff is never granted twice.
        if (this.status != UnitStatus.Wait)
        {
            return;
        }
        
        // collider
        if (base.collider)
        {
            base.collider.enabled = false;
        }

        GameRole.Data data = GameMain.role.selectedRoleData;
        switch (this.type)
        {
            case RewardType.Shell:
                // Shell is a plain flag with no duration.
                player.playerBuff.inShell = true;
                GameData.runtimeData.shellGet++;
                break;

            case RewardType.Iron:
                float buffTimeI = data.lvData.ironBuffTime;
                // The iron duration starts from the role's level data and goes through
                // IronWithAddition before being stored in ironTime. Magnet below follows the same
                // pattern.
                player.playerBuff.ironTime = GameData.runtimeData.IronWithAddition(buffTimeI);
                GameData.runtimeData.ironGet++;
                break;

            case RewardType.Magnet:
                float buffTimeM = data.lvData.magnetBuffTime;
                player.playerBuff.magnetTime = GameData.runtimeData.MagnetWithAddition(buffTimeM);
                GameData.runtimeData.magnetGet++;
                break;
        }
        // The base call, made after the buff, adds the score popup and plays hitSound.
        base.GetHit(player);
        // state
        this.status = UnitStatus.GetHit;
    }

    /**
     * override UnitBase
     */
    public override void FlipUnit()
    {
        // Mirrors x around 0, so 45 becomes -45. Only the position changes.
        Vector3 position = this.transform.localPosition;
        position.x = -position.x;
        this.transform.localPosition = position;
    }

    /**
     * initialization
     */
    public override void InitArgs(string args)
    {
        // This method has no null check, so args must not be null.
        string[] argsList = args.Split('#');

        this.isLeft = GameUtils.ParseLeftRightArg(argsList, 0, null);

        // type
        this.type = (RewardType)Random.Range(0, 3);
        string typeStr = GameUtils.ParseStringArg(argsList, 1, string.Empty);
        if (typeStr.Equals("iron"))
        {
            this.type = RewardType.Iron;
        }
        else if (typeStr.Equals("magnet"))
        {
            this.type = RewardType.Magnet;
        }
        else if (typeStr.Equals("shell"))
        {
            this.type = RewardType.Shell;
        }

        // show percent
        this.showPCT = GameUtils.ParseFloatArg(argsList, 2, 1f);
        this.posX = GameUtils.ParseFloatArg(argsList, 3, 45f);
    }
}
