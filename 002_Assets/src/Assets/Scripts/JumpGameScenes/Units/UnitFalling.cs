/*
 * A falling object that drops straight down at a fixed x, spins at random rates and can be
 * destroyed by the player. Play places it and enters Start. The first Update then arms the
 * collider, smoke, falling sound and a warning marker at its x. Running moves and spins it until
 * it leaves the screen. GetHit switches to an explosion lasting explodeTime, after which Die
 * releases the flare and removes the unit. The collider's enabled flag is also the guard against
 * being hit twice.
 */
using UnityEngine;

public class UnitFalling : UnitEnemy
{
    public Transform rotateBody;					// 旋转的物体的位置
    public GameObject model;
    public ParticleSystem smoke;
    // warning
    public AudioSource audioSource;					// 声音
    // exploding
    private EffectController explodeEffect;
    private Transform flare;

    public float speed = 20f;
    public float posX = 45f;
    // rotate
    public Vector3 rotateSpeedMin = Vector3.zero;	// 旋转速度最小值
    public Vector3 rotateSpeedMax = Vector3.zero;
    private Vector3 rotateSpeed = Vector3.zero;
    /// <summary>
    /// This is the fixed length of the explosion phase in Unity seconds. InitArgs does not change
    /// it.
    /// </summary>
    private float explodeTime = 1f;

    enum UnitStatus
    {
        Idle,
        Start,
        Running,
        GetHit,
        InDie,
        Die,
    }
    private UnitStatus status;
    private float passTime;

    protected override void Init()
    {
        base.Init();
        this.explodeEffect = this.GetComponent<EffectController>();
        if (!this.audioSource)
        {
            this.audioSource = this.GetComponent<AudioSource>();
        }
        // If no AudioSource is assigned, one is looked up on this object and then registered with
        // AudioCenter. Start calls audioSource.Play without checking, so an AudioSource must
        // exist.
        if (this.audioSource)
        {
            AudioCenter.RegisterSoundAudio(this.audioSource);
        }
    }

    public override void Play()
    {
        // base
        base.Play();

        // set position
        Vector3 unitPos = this.transform.localPosition;
        // Only x is replaced, by posX. The spawn's y and z stay as they were.
        unitPos.x = this.posX;
        this.transform.localPosition = unitPos;

        // flip
        if (!this.isLeft)
        {
            // This runs after posX is assigned, so any change FlipUnit makes to the position is
            // not overwritten.
            this.FlipUnit();
        }

        // next state
        this.status = UnitStatus.Start;

        this.Update();
    }

    void Update()
    {
        switch (this.status)
        {
            case UnitStatus.Start:
                // enable collider
                if (base.collider2D)
                {
                    base.collider2D.enabled = true;
                }
                // start rotate speed
                this.rotateSpeed.x = Random.Range(this.rotateSpeedMin.x, this.rotateSpeedMax.x);
                this.rotateSpeed.y = Random.Range(this.rotateSpeedMin.y, this.rotateSpeedMax.y);
                this.rotateSpeed.z = Random.Range(this.rotateSpeedMin.z, this.rotateSpeedMax.z);
                // model
                if (this.model)
                {
                    this.model.SetActive(true);
                }
                // smoke
                if (this.smoke)
                {
                    this.smoke.Play();
                }
                // explode effect
                if (this.explodeEffect)
                {
                    this.explodeEffect.Stop("TV_Explode1");
                    this.explodeEffect.Stop("TV_Explode2");
                }

                // falling sound
                this.audioSource.Play();

                // warning effect
                Transform trans = GameEffect.Instance.PlayPoolEffect("tv_warning", 0.5f);
                trans.animation.Play();
                // The warning marker from GameEffect takes this unit's x and keeps its own y and
                // z, so it marks the column the object falls down.
                Vector3 pos_ = trans.localPosition;
                pos_.x = this.transform.localPosition.x;
                trans.localPosition = pos_;

                //next state
                this.status = UnitStatus.Running;

                break;

            case UnitStatus.Running:
                // move animation
                this.transform.Translate(0f, -this.speed * GameTime.deltaTime, 0f);

                // rotate
                if (this.rotateBody)
                {
                    // The spin is in degrees per second of Unity time, while the fall above uses
                    // GameTime.deltaTime.
                    this.rotateBody.Rotate(this.rotateSpeed * Time.deltaTime);
                }

                // out of screen
                if (IsOutOfScreen(this.transform))
                {
                    this.status = UnitStatus.Die;
                }
                break;

            case UnitStatus.GetHit:
                // flare
                this.flare = KillFlare.CreateFlare(this.transform, 1f);
                KillFlare.ScheduleFlare(this.flare, -1f);

                // model
                if (this.model)
                {
                    this.model.SetActive(false);
                }
                // smoke
                if (this.smoke)
                {
                    this.smoke.Stop();
                }
                // explode effect
                if (this.explodeEffect)
                {
                    this.explodeEffect.Play("TV_Explode1");
                    this.explodeEffect.Play("TV_Explode2");
                }

                // falling sound
                this.audioSource.Stop();

                // reset pass time
                this.passTime = 0f;

                // next state
                this.status = UnitStatus.InDie;
                break;

            case UnitStatus.InDie:
                // The explosion phase counts Unity time until explodeTime (1) has passed, then
                // moves to Die.
                this.passTime += Time.deltaTime;
                if (this.passTime >= this.explodeTime)
                {
                    this.status = UnitStatus.Die;
                }
                break;

            case UnitStatus.Die:
                // release flare
                if (this.flare)
                {
                    KillFlare.ReleaseFlare(this.flare);
                }
                // destroy self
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
        // A disabled collider means the unit was already hit, so kills and score are not counted
        // again. Without a collider component this guard does not apply.
        if (this.collider2D && !this.collider2D.enabled)
        {
            return;
        }

        // add kill fig props
        GameData.runtimeData.fallingKill++;
        // 基类事件
        base.GetHit(player);
        //collider
        if (this.collider2D)
        {
            this.collider2D.enabled = false;
        }
        // state
        this.status = UnitStatus.GetHit;
    }

    public override void InitArgs(string args)
    {
        if (args == null)
        {
            return;
        }

        string[] argsList = args.Split('#');
        if (argsList == null)
        {
            return;
        }

        // The side is read from index 0 and x from index 1, defaulting to 40. If args is null the
        // method returns early, so posX keeps its field value of 45.
        this.isLeft = GameUtils.ParseLeftRightArg(argsList, 0, null);

        this.posX = GameUtils.ParseFloatArg(argsList, 1, 40f);
    }
}
