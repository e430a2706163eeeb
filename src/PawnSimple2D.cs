/*
 * Drives a networked 2D platformer character whose owning client runs physics, input, regeneration
 * and skills, while other clients only ease toward positions received over Photon. Start reads
 * stats and faction, sets up the skills and either spawns the local pawn or makes a remote copy
 * static. FixedUpdate on the owner does ground checks, ladder and walking movement, hp
 * regeneration and stamina lockout, with ApplyInput feeding it the move vector. Skills and damage
 * go through RPCs: Rpc_useSkill runs a skill on every client, Rpc_onHit applies damage only on the
 * owner, and Rpc_onDie handles kill and death bookkeeping on every client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PawnSimple2D : Pawn {
	public List<Skill> skills;

	#region src
	[HideInInspector]
	public Rigidbody2D rg2d;

	/// <summary>
	/// Multiplies ground and air speed; Guard sets it to 0.25 while held and back to 1, and Guard's
	/// release branch checks whether it is below 1.
	/// </summary>
	private float speedFactor = 1.0f;

	/// <summary>
	/// Shot prefabs registered by Range actions in skill order; Rpc_throwMain gets an index into
	/// this list, so every client must build it in the same order.
	/// </summary>
	private List<Shot> shotPs = new List<Shot>();
	
	private Transform launchPoint;
	
	/// <summary>
	/// Set on landing from the collider hit by the ground cast; while it is non-null, grounded
	/// movement moves rg2d.position instead of setting velocity.
	/// </summary>
	private Transform platformTr;
	private Platform2D platform;

	private Ladder2D ladder;
	private bool isOnLadder;
	
	/// <summary>
	/// isOnGround and jumpCnt are updated together by FixedUpdate's ground check and by Jump;
	/// jumpCnt of 2 blocks further jumps until the next landing.
	/// </summary>
	private bool isOnGround;
	private bool isStaminaExhausted = false;
	private int jumpCnt = 0;

	/// <summary>
	/// Fed to the animator and streamed to other clients: 0.0025 once landed, 10 once airborne;
	/// OnLadderEnter treats values above 0.03 as airborne.
	/// </summary>
	private float posY;
	
	/// <summary>
	/// t_onGround counts time in contact with ground, t_Jump counts down from 5 after a jump,
	/// t_NoControl blocks movement and skills while positive, and t_stamina is the exhaustion
	/// lockout.
	/// </summary>
	private float t_onGround;
	private float t_Jump;
	[HideInInspector]
	public float t_NoControl;
	private float t_stamina;

	private StatS hpRegen;
	private StatS staminaRegen;
	private StatS speed;
	private StatS defense;
	private StatS mass;

	/// <summary>
	/// Collected once in Awake from this object and its children; the ladder code and the unowned
	/// setup in Start toggle isTrigger on all of them.
	/// </summary>
	private Collider2D[] cols;
	private SpriteRenderer[] sprs;

	/// <summary>
	/// Non-null while a blink runs, and Rpc_onHit ignores hits during that time.
	/// </summary>
	private Coroutine blinkCor;
	private TrailRenderer trail;

	private GameManager_2dPlatformer m;

	private Vector2 move;
	/// <summary>
	/// Layer chosen by UpdateLayer, kept so blink and Transfer can restore it after moving the pawn
	/// to layer 13.
	/// </summary>
	private int layer;

    protected override void Awake() {
        base.Awake();
		rg2d = GetComponent<Rigidbody2D>();
		m = GameManager.ins as GameManager_2dPlatformer;
		sprs = GetComponentsInChildren<SpriteRenderer>();
		cols = GetComponentsInChildren<Collider2D>();
		trail = GetComponentInChildren<TrailRenderer>();
		// Found by child name; Melee and Range use it, so a pawn with those actions needs a child
		// named LaunchPoint.
		launchPoint = tr.Find("LaunchPoint");
		if (trail) {
			trail.gameObject.SetActive(false);
		}
    }
    protected override void Start() {
		// Builds the stat list from statRs when they are set, before the unowned check.
		if (statRs != null) {
			s.statSs = new List<StatS>();
			s.statSs = StatStatic.UpdateStatSs(s.statSs, statRs);
		}
		// info
		if (pView.owner == null) {
			rg2d.bodyType = RigidbodyType2D.Kinematic;
			enabled = false;
			anim.SetLayerWeight(2, 0);
			for (int i = 0; i < sprs.Length; i++) {
				sprs[i].sortingLayerName = "UI";
				sprs[i].sortingOrder += 300;
			}
			for(int i = 0; i < cols.Length; i++) {
				cols[i].isTrigger = true;
				cols[i].gameObject.layer = 12;
			}
			return;
		} else {
			// 닉네임
			GetComponent<UiMarkController>().displayedName = pView.owner.NickName;
		}

		isLocal = IsLocal();
		// The faction is read from the first instantiation-data entry, a JSON-serialized PawnS, so
		// every client gets the same value.
		this.faction = Newtonsoft.Json.JsonConvert.DeserializeObject<PawnS>((string)pView.instantiationData[0]).faction;
		tag = faction.ToString();
		// init based on stats
		hp = StatStatic.Get(s.statSs, StatType.Hp);
		stamina = StatStatic.Get(s.statSs, StatType.Stamina);
		hpRegen = StatStatic.Get(s.statSs, StatType.HpRegen);
		staminaRegen = StatStatic.Get(s.statSs, StatType.StaminaRegen);
		speed = StatStatic.Get(s.statSs, StatType.Speed);
		defense = StatStatic.Get(s.statSs, StatType.Defense);
		mass = StatStatic.Get(s.statSs, StatType.Mass);

		// Skill.Init has to run before any skill is used; Range actions fill shotPs here, in the
		// order of skills and their actions.
		for (int i = 0; i < skills.Count; i++) {
			skills[i].Init(this);
		}
        if (isLocal) {
            name = "local";
            print("fix");
			UiMarkManager.ins.OnLocalCtrlSpawned(Camera.main, 10);
			UiControl.ins.Init(this, null, null);
            rg2d.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
			Spawn(tr.position, tr.rotation);
        } else {
			// A remote copy is made static and moved only by the position lerp in FixedUpdate.
			UpdateLayer();
			rg2d.bodyType = RigidbodyType2D.Static;
			rg2d.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
        }
    }
	
	/// <summary>
	/// Resets motion and places the pawn, then refills hp and stamina from their r.i values and
	/// re-enables control. The 5-second blink runs on every client, and on the owner it makes
	/// Rpc_onHit ignore hits until it ends.
	/// </summary>
	public override void Spawn(Vector3 _pos, Quaternion _rot) {
		UpdateLayer();
        t_NoControl = 0;
		rg2d.velocity = Vector2.zero;
        rg2d.angularVelocity = 0;
        rg2d.freezeRotation = true;
		tr.position = _pos;
		tr.rotation = _rot;
		hp.m = hp.r.i;
		hp.c = hp.m;
		stamina.m = stamina.r.i;
		stamina.c = stamina.m;
		control.enabled = true;
		enabled = true;
		pView.RPC("Rpc_blink", PhotonTargets.All, 5f);

	}
	// 구조물 보호를 위한 레이어 설정
	void UpdateLayer() {
		switch(Stage.ins.mode) {
			case Stage.Mode.DeathMatch: 
				if (isLocal) {
					gameObject.layer = 8;
				} else {
					gameObject.layer = 9;
				}
				break;
			case Stage.Mode.Domination: 
			default: 
				switch(this.faction) {
					case Faction.A: gameObject.layer = 8; break;
					case Faction.R: gameObject.layer = 9; break;
				}
				break;
		}
		
		layer = gameObject.layer;
	}

	void FixedUpdate() {
		if (pView.isMine) {
			// The circle starts 0.5 above the pivot, has radius 0.1 and moves 0.503 down, so it
			// finds layer-0 colliders up to about 0.1 below the pivot.
			var hitInfo = Physics2D.CircleCast(tr.position + Vector3.up * 0.5f, 0.1f, Vector3.down, 0.503f, 1 << 0);
			if (hitInfo.collider != null) {
				t_onGround += Time.fixedDeltaTime;
				if (!isOnGround) {
					// 일정 속도 이상으로 떨어질 때, 일정 시간 이상 지속적으로 ground에 있었던 것이 확인될 때만, 착지로 간주
					if (rg2d.velocity.y < -1 || t_onGround > 0.5f) {
						posY = 0.0025f;
						t_onGround = 0;
						t_Jump = 0;
						t_NoControl = 0;
						jumpCnt = 0;
						platform = hitInfo.collider.GetComponent<Platform2D>();
						isOnGround = true;
						AudioSource.PlayClipAtPoint(m.sound.land, tr.position, 1.0f);
						PoolManager.ins.GetObjectFromPool(m.ptc.land, tr.position, Quaternion.Euler(-90, 0, 0));
					}
				}
			} else {
				if (isOnGround) {
					isOnGround = false;
					platform = null;
					posY = 10;
					// Landing sets t_Jump to 0 and it only goes down after that, so walking off an
					// edge gives it a negative value and sets jumpCnt to 1, leaving one air jump
					// as a normal jump would.
					if (t_Jump < 0) {
						jumpCnt = 1;
					}
				}
			} 
			t_Jump -= Time.fixedDeltaTime;
			t_NoControl -= Time.fixedDeltaTime;

			// Knockback, rolls and Transfer moves set t_NoControl so the velocity they set is not
			// overwritten by input until it runs out.
			if (t_NoControl > 0) {
				return;
			}

			// 일반상태
			if (ladder != null) {
				// Below downPoint, up climbs and down leaves the ladder; above upPoint, down
				// climbs; in between, both axes follow input with vertical speed at 5x and
				// horizontal at 1x.
				if (tr.position.y <= ladder.downPoint.position.y) {
					if (move.y > 0.1f) {
						rg2d.velocity = new Vector2(move.x * 1f, move.y * 5f);
					} else if (move.y < -0.1f) {
						OnLadderExit(ladder);
					} else {
						rg2d.velocity = new Vector2(move.x * 5f, rg2d.velocity.y);
					}
				} else if (tr.position.y >= ladder.upPoint.position.y) {
					if (move.y < -0.1f) {
						rg2d.velocity = new Vector2(move.x * 1f, move.y * 5f);
					} else {
						rg2d.velocity = new Vector2(move.x * 5f, rg2d.velocity.y);
					}
				} else {
					rg2d.velocity = new Vector2(move.x * 1f, move.y * 5f);
				}
			} else {
				if (!this.isOnGround) {
                    // In the air, horizontal velocity is set only while move input is held, so
                    // momentum is kept otherwise.
                    if (control.curInput.isMoveInputOn) {
					    rg2d.velocity = new Vector2(move.x * speed.c * speedFactor, rg2d.velocity.y);
                    }
				}
				else {
					if (platform != null) {
						rg2d.position += new Vector2(move.x * speed.c * speedFactor * Time.fixedDeltaTime, 0);
					}
					else {
						rg2d.velocity = new Vector2(move.x * speed.c * speedFactor, rg2d.velocity.y);
					}
				}
			}
			if (move.x > 0.05f) {
				tr.rotation = Quaternion.Euler(0, 0, 0);
			}
			else if (move.x < -0.05f) {
				tr.rotation = Quaternion.Euler(0, 180, 0);
			}
			anim.SetFloat(AnimParam.moveX, Mathf.Abs(move.x));
			anim.SetFloat(AnimParam.posY, posY);
			// 체력
			hp.c += hpRegen.c * Time.fixedDeltaTime;
			hp.c = Mathf.Min(hp.c, hp.m);
			// 스테미나
			if (stamina.c <= 0 && !isStaminaExhausted) {
				t_stamina = 3.0f;
				isStaminaExhausted = true;
			}
			t_stamina -= Time.fixedDeltaTime;
			if (t_stamina < 0) {
				if (isStaminaExhausted) {
					isStaminaExhausted = false;
					stamina.c = 0;
				}
				stamina.c += staminaRegen.c * Time.fixedDeltaTime;
			}
			stamina.c = Mathf.Min(stamina.c, stamina.m);
		} else {
			// Remote copies move fraction 0.15 closer per fixed step; Vector3.Lerp clamps it, so
			// after 7 steps (1.05) the pawn is at the last received position.
			fraction = fraction + 0.15f;
			tr.position = Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction);
		}
	}

	public override void ApplyInput(Vector2 _move, Vector2 _look, float _deltaT) {
		this.move = _move;
	}

	protected override void UpdateSlots() {

	}

	public override void UseSlotItem(SlotItemS _siS = null) {
		
	}

	/// <summary>
	/// _optIdx picks the skill index for Rpc_useSkill; _idx and _targetActor are not read. It
	/// returns null in every case and sends nothing while t_NoControl is positive.
	/// </summary>
	public override SlotItem ToggleBtnSlotItem(int _idx, bool _isOn, Actor _targetActor = null, int _optIdx = 0) {
		if (t_NoControl > 0) {
			return null;
		}
		pView.RPC("Rpc_useSkill", PhotonTargets.All, _optIdx, _isOn, launchPoint.position);
		return null;
	}

	public override void OnHit(DmgInfo _d) {
		if (_d.from.isLocal) {
			uiMarkCtrl.uiMark.OnHit();
		}
		// Sent only to the owner, because damage, knockback and death are worked out on the owning
		// client.
		pView.RPC("Rpc_onHit", pView.owner, _d.from.pView.owner, _d.dmg, _d.force, (int)_d.buffType, _d.buffLv);
	}

	public override void OnDie(Die.Type _type, PhotonPlayer _killer, Vector3 _force) {
		pView.RPC("Rpc_onDie", PhotonTargets.All, (int)_type, _killer, _force);
	}

	public override void Jump() {
		// check roll
		if (Physics2D.Raycast(tr.position + Vector3.up * 0.3f, tr.right, 0.3f, 1 << 0).collider && !isOnGround) {
			jumpCnt = 2;
			t_NoControl = 0.7f;
			tr.right = -tr.right;
			rg2d.velocity = new Vector2(tr.right.x * 5, 9.0f);
			pView.RPC("Rpc_crossFadeAni", PhotonTargets.All, AniManager.ins.states["Humanoid_Roll"], 0.01f, 0, 0f);
			AudioSource.PlayClipAtPoint(m.sound.jump, tr.position, 1.0f);
		} else {
			if (jumpCnt >= 2) {
				return;
			}
			t_Jump = 5;
			++jumpCnt;
			// The second jump in the air plays the roll animation on every client.
			if (jumpCnt >= 2) {
				pView.RPC("Rpc_crossFadeAni", PhotonTargets.All, AniManager.ins.states["Humanoid_Roll"], 0.01f, 0, 0f);
				AudioSource.PlayClipAtPoint(m.sound.jump, tr.position, 1.0f);
			} else {
				AudioSource.PlayClipAtPoint(m.sound.jump, tr.position, 1.0f);
			}
			// ladder에 매달려 있을시 jump의 경우
			ladder = null;
			rg2d.velocity = new Vector2(rg2d.velocity.x, 9.0f);
		}
	}

	void OnLadderEnter(Ladder2D _ladder) {
		// A pawn with posY above 0.03 (airborne) enters the ladder only if it presses up by at
		// least 0.3.
		if (posY > 0.03f && move.y < 0.3f) {
			return;
		}
		// Colliders become triggers and gravity is turned off so the pawn can pass through ground
		// while climbing; OnLadderExit reverses this with gravity scale 2.
		for(int i = 0; i < cols.Length; i++) {
			cols[i].isTrigger = true;
		}
		rg2d.gravityScale = 0;
		ladder = _ladder;
	}
	void OnLadderExit(Ladder2D _ladder) {
		for(int i = 0; i < cols.Length; i++) {
			cols[i].isTrigger = false;
		}
		rg2d.gravityScale = 2.0f;
		ladder = null;
	}

	public void SetColor(Color _c) {
		for (int i = 0; i < sprs.Length; ++i) {
			sprs[i].color = _c;
		}
	}
	
	/// <summary>
	/// Each loop takes 0.2 s and subtracts 0.2, so a 5-second call flashes 25 times. The pawn stays
	/// on layer 13 throughout, then returns to the cached layer.
	/// </summary>
	private IEnumerator IEnum_blink(float _duration, Color _c) {
		gameObject.layer = 13;
		while (_duration > 0) {
			SetColor(_c);
			yield return new WaitForSeconds(0.1f);
			_duration -= 0.2f;
			SetColor(new Color(1, 1, 1, 1));
			yield return new WaitForSeconds(0.1f);
		}
		gameObject.layer = layer;
		blinkCor = null;
	}

	#endregion

	#region photon
    Vector3 pos;
    Quaternion rot;
    int type;
    float moveX;
	float fraction;
	Vector3 latestCorrectPos;
	Vector3 onUpdatePos;

    /// <summary>
    /// The write and read branches must serialize the same fields in the same order: hp.c,
    /// position, rotation, anim type, moveX, posY.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
			pos = tr.position;
			rot = tr.rotation;
			type = anim.GetInteger(AnimParam.type);
			moveX = anim.GetFloat(AnimParam.moveX);
			posY = anim.GetFloat(AnimParam.posY);
			stream.Serialize(ref hp.c);
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref type);
            stream.Serialize(ref moveX);
            stream.Serialize(ref posY);
        } else {
			stream.Serialize(ref hp.c);
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref type);
            stream.Serialize(ref moveX);
            stream.Serialize(ref posY);
			// Lerp start and target are stored and fraction reset, so FixedUpdate eases from the
			// current spot to the new one.
			latestCorrectPos = pos;
			onUpdatePos = tr.position;
            tr.rotation = rot;
			anim.SetInteger(AnimParam.type, type);
			anim.SetFloat(AnimParam.moveX, moveX);
			anim.SetFloat(AnimParam.posY, posY);
			fraction = 0;
        }
    }

	[PunRPC]
	void Rpc_setLayer(int _layer) {
		gameObject.layer = _layer;
	}

	[PunRPC]
	void Rpc_blink(float _duration) {
		// Starting a new blink stops the old one first so only one coroutine changes colors and
		// the layer.
		if (blinkCor != null) {
			StopCoroutine(blinkCor);
			blinkCor = null;
		}
		blinkCor = StartCoroutine(IEnum_blink(_duration, new Color(1, 1, 1, 0.1f)));
	}

	[PunRPC]
	void Rpc_addBuff(PhotonPlayer _from, int _buffType, int _buffLv) {
		BuffType type = (BuffType)_buffType;
		BuffR r = BuffManager.ins.buffRs[type];
		Buff buff = r.buff.Clone() as Buff;
		buff.Apply(_from, this, r, _buffLv);
	}


	[System.Serializable]
	public class Skill {
		public JLang.Data title;
        public JLang.LongData description;
		public List<StatR> statRs;
		[SerializeField] private bool isUseToggleOn = true;
		[SerializeField] private bool canUseInAir = true;

		public List<Action.Transfer> actsMove;
		public List<Action> acts;
		[HideInInspector]
		public StatS coolTime;
		[HideInInspector]
		public StatR staminaConsume;

		/// <summary>
		/// Cooldown and stamina cost come from statRs entries; a skill without them leaves coolTime
		/// or staminaConsume null and pays nothing. Each action then runs its own Init.
		/// </summary>
		public virtual void Init(PawnSimple2D _pawn) {
			StatR _r = statRs.Find(x => x.t == StatType.CoolTime);
			if (_r != null) {
				coolTime = new StatS();
				coolTime.t = StatType.CoolTime;
				coolTime.r = _r;
				coolTime.m = _r.i;
				coolTime.c = _r.i;
			}
			staminaConsume = statRs.Find(x => x.t == StatType.StaminaConsume);
			for (int i = 0; i < acts.Count; i++) {
				acts[i].Init(this, _pawn);
			}
		}

		public virtual void ToggleUse(PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
			// For toggle-on skills the release event does nothing; other skills also pass releases
			// to their actions, which Guard uses to end the guard.
			if (isUseToggleOn && !_isOn) {
				return;
			}
			if (!canUseInAir && !_pawn.isOnGround) {
				return;
			}
			// Only the owner pays cooldown and stamina, but the action coroutines run on every
			// client, so effects and animations show everywhere.
			if (_pawn.pView.isMine) {
				if (coolTime != null) {
					coolTime.c = coolTime.m;
				}
				if (staminaConsume != null) {
					_pawn.stamina.c -= staminaConsume.i;
				}
			}
			// Movement actions and other actions run as two parallel chains; within each chain the
			// actions run one after another.
			_pawn.StartCoroutine(IEnum_actsMove(_pawn, _isOn, _launchPos));
			_pawn.StartCoroutine(IEnum_acts(_pawn, _isOn, _launchPos));
		}
		
		private IEnumerator IEnum_actsMove(PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
			for (int i = 0; i < actsMove.Count; i++) {
				yield return _pawn.StartCoroutine(actsMove[i].IEnum_act(this, _pawn, _isOn, _launchPos));
			}
		}

		private IEnumerator IEnum_acts(PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
			for (int i = 0; i < acts.Count; i++) {
				yield return _pawn.StartCoroutine(acts[i].IEnum_act(this, _pawn, _isOn, _launchPos));
			}
		}
		
        
		#region Action
		public abstract class Action {
			[SerializeField] private string aniName;
            [SerializeField] private float delay;

			public virtual void Init(Skill _skill, PawnSimple2D _pawn) {

			}

			public virtual IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
				yield return new WaitForSeconds(delay);
			}

            public class Transfer : Action {
                [SerializeField] private float duration;
                [SerializeField] private float gScale;
                [SerializeField] private float defense;
                [SerializeField] private Color color;
                [SerializeField] private Vector2 vel;
                [SerializeField] private bool isShowTrail;
                [SerializeField] private bool canBeAttaked;

                /// <summary>
                /// Saves layer, gravity and defense, applies the dash settings for duration
                /// seconds, then restores them; only the owner changes velocity, gravity and
                /// t_NoControl.
                /// </summary>
                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if (_isOn) {
                        yield return new WaitForSeconds(delay);
                        int initLayer = _pawn.gameObject.layer;
                        float initGScale = _pawn.rg2d.gravityScale;
                        float initDefense = _pawn.defense.c;
                        _pawn.SetColor(color);
						_pawn.trail.gameObject.SetActive(isShowTrail);
                        _pawn.defense.c = defense;
                        if (vel.y > 0) {
                            _pawn.anim.SetFloat(AnimParam.posY, 0.05f);
                        }
                        if (aniName != string.Empty) {
                            _pawn.anim.CrossFade(aniName, 0.01f, 0, 0);
                        }
                        if (_pawn.pView.isMine) {
					        _pawn.t_NoControl = duration;
					        _pawn.rg2d.velocity = _pawn.tr.right * vel.x + Vector3.up * vel.y;
					        _pawn.rg2d.gravityScale = gScale;
                        }
                        if (!canBeAttaked) {
                            _pawn.gameObject.layer = 13;
                        }
                        yield return new WaitForSeconds(duration);
                        if (_pawn.pView.isMine) {
					        _pawn.rg2d.gravityScale = initGScale;
                        }
                        if (!canBeAttaked) {
                            _pawn.gameObject.layer = initLayer; 
                        }
                        _pawn.SetColor(new Color(1, 1, 1, 1));
						_pawn.trail.gameObject.SetActive(false);
                        _pawn.defense.c = initDefense;
                    }
                }
            }
            public class Melee : Action {
                [SerializeField] private float duration;
                [SerializeField] private float powerFactor = 1;
                [SerializeField] private float attackRangeFactor = 1;
                [SerializeField] private Vector3 knockBackForce;
                [SerializeField] private SpriteEffect effectOnLaunch;

                [SerializeField] private BuffType buffType;
                [SerializeField] private int buffLv;

                private StatR power;
                private StatR attackRange;
                private StatR knockBack;
                private int targetLayer;

                private GameManager_2dPlatformer m;
                private Buff buff;

                public override void Init(Skill _skill, PawnSimple2D _pawn) {
                    base.Init(_skill, _pawn);
                    m = GameManager.ins as GameManager_2dPlatformer;
					// Mirrors UpdateLayer: in DeathMatch the ray hits layer 9 (pawns not local to
					// this client), otherwise the opposing faction's layer.
					switch(Stage.ins.mode) {
						case Stage.Mode.DeathMatch: targetLayer = 9; break;
						case Stage.Mode.Domination: 
						default: 
						switch(_pawn.faction) {
							case Faction.A: targetLayer = 9; break;
							case Faction.R: targetLayer = 8; break;
						}
						break;
					}
                    power = _skill.statRs.Find(x => x.t == StatType.Power);
                    attackRange = _skill.statRs.Find(x => x.t == StatType.AtkRange);
                    knockBack = _skill.statRs.Find(x => x.t == StatType.KnockBack);
                    if (effectOnLaunch) {
                        effectOnLaunch = GameObject.Instantiate(effectOnLaunch);
                        effectOnLaunch.gameObject.AttachTo(_pawn.launchPoint, Vector3.zero, Vector3.zero, Vector3.one);
                    }
                }

                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if (_isOn) {
                        if (aniName != null && aniName != string.Empty){
		                    _pawn.anim.CrossFade(AniManager.ins.states[aniName], 0.005f, 1, 0);
                        }
                        if (effectOnLaunch) {
                            effectOnLaunch.Activate(duration);
                        }
                        float t = duration;
                        // The ray is cast every 0.2 s while t is non-negative; with duration 0.5,
                        // t goes 0.5, 0.3, 0.1 and the ray is cast 3 times.
                        while(t >= 0) {
                            var hit = Physics2D.Raycast(_pawn.tr.position + new Vector3(0, 0.4f, 0), _pawn.tr.right, attackRange.i * attackRangeFactor, 1 << targetLayer);
                            if (hit) {
                                PoolManager.ins.GetObjectFromPool(m.ptc.impact_sword, hit.point, Quaternion.identity);
                                if (_pawn.pView.isMine) {
                                    // Every client shows the impact effect, but only the owner
                                    // sends OnHit, so damage is applied once.
                                    hit.collider.SendMessage("OnHit", new DmgInfo() {from = _pawn, dmg = power.i * powerFactor, force = _pawn.tr.rotation * knockBackForce * knockBack.i, buffType = buffType, buffLv = buffLv}, SendMessageOptions.DontRequireReceiver);
                                }
                            }
                            yield return new WaitForSeconds(0.2f); 
                            t -= 0.2f;
                        }
                        yield return new WaitForSeconds(delay); 
                    }
                }
            }


            public class Range : Action {
                [SerializeField] private int shotCnt = 1;
                [SerializeField] private float ang;
				[SerializeField] private float shotInterval;
                [SerializeField] private float spread;
                [SerializeField] private float gravityFactor;
                [SerializeField] private float speed;
                [SerializeField] private Shot shotP;
                [SerializeField] private Vector3 knockBackForce;

                private StatR power;
                private StatR knockBack;
                private int idx;

                public override void Init(Skill _skill, PawnSimple2D _pawn) {
                    base.Init(_skill, _pawn);
                    power = _skill.statRs.Find(x => x.t == StatType.Power);
                    knockBack = _skill.statRs.Find(x => x.t == StatType.KnockBack);
					_pawn.shotPs.Add(shotP);
                    // IndexOf returns the first match, so actions sharing the same prefab share
                    // one index.
                    idx = _pawn.shotPs.IndexOf(shotP);
                }

                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if (_isOn) {
                        if (aniName != null && aniName != string.Empty){
		                    _pawn.anim.CrossFade(AniManager.ins.states[aniName], 0.005f, 1, 0);
                        }
						if (_pawn.pView.isMine) {
							yield return new WaitForSeconds(delay); 
							// Example: shotCnt 3, spread 30, ang 0 gives angGap 15 and angles 15,
							// 0 and -15; with shotCnt 1 the gap is 0 and the single shot goes at
							// ang + spread/2.
							float angFactor0 = (shotCnt - 1);
							float angGap = angFactor0 == 0 ? 0 : spread / angFactor0;
							for (int i = 0; i < shotCnt; i++) {
								float ang0 = ang + spread * 0.5f - angGap * i;
								_pawn.pView.RPC("Rpc_throwMain", PhotonTargets.All, idx, _pawn.launchPoint.position, _pawn.launchPoint.rotation * Quaternion.Euler(0, 0, ang0), power.i, _pawn.tr.rotation * knockBackForce * knockBack.i, speed, gravityFactor);
								yield return new WaitForSeconds(shotInterval); 
							}
						}
                    }
                }
            }

            public class Guard : Action {
                float initDefense;

                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    yield return new WaitForSeconds(delay); 
					// Pressing starts the guard only on the ground; releasing ends it only while
					// speedFactor is below 1, which happens only during a guard.
					if (_isOn ? _pawn.isOnGround : _pawn.speedFactor < 1){
                        if (_isOn) {
                            // The defense from before the guard is stored on the action and put
                            // back on release; meanwhile defense 100 sets damage and force to zero
                            // in Rpc_onHit.
                            initDefense = _pawn.defense.c;
                            _pawn.anim.SetInteger(AnimParam.type, (int)AnimParam.Type.Guard);
                            _pawn.speedFactor = 0.25f;
                            _pawn.defense.c = 100;
                        } else {
                            _pawn.anim.SetInteger(AnimParam.type, (int)AnimParam.Type.Idle);
                            _pawn.speedFactor = 1.0f;
                            _pawn.defense.c = initDefense;
                        }
                        _pawn.anim.SetTrigger(AnimParam.checkType);
                    }
                }
            }

            public class CastBuff : Action {
                [SerializeField] private int buffLv;
                [SerializeField] private BuffType buffType;
                [SerializeField] private SpriteEffect effectOnLaunch;
                [SerializeField] private float duration = 3;
                
                public override void Init(Skill _skill, PawnSimple2D _pawn) {
                    base.Init(_skill, _pawn);
                    if (effectOnLaunch) {
                        effectOnLaunch = GameObject.Instantiate(effectOnLaunch);
                        effectOnLaunch.gameObject.AttachTo(_pawn.tr, new Vector3(0, 0.8f, 0), Vector3.zero, Vector3.one);
                    }
                }

                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if (_isOn) {
                        yield return new WaitForSeconds(delay); 
                        if (effectOnLaunch) {
                            effectOnLaunch.Activate(9999);
                        }
                        // Applies a fresh clone of the buff template with no source player and
                        // cancels it after duration; the attached effect is activated for 9999
                        // seconds and switched off here.
                        _pawn.anim.CrossFade(aniName, 0.01f, 1);
                        var r = BuffManager.ins.buffRs[buffType];
                        var buff = r.buff.Clone() as Buff;
                        buff.Apply(null, _pawn, r, buffLv);

                        yield return new WaitForSeconds(duration);
                        buff.Cancle();
                        if (effectOnLaunch) {
                            effectOnLaunch.Deactivate();
                        }
                    }
                }
            }
		}
		#endregion
	}


	[PunRPC]
	void Rpc_useSkill(int _idx, bool _isOn, Vector3 _launchPos) {
		skills[_idx].ToggleUse(this, _isOn, _launchPos);
	}

	[PunRPC]
	void Rpc_onHit(PhotonPlayer _attacker, float _dmg, Vector3 _force, int _buffType, int _buffLv) {
		// Only the owner applies damage; dead pawns and pawns in a blink ignore the hit.
		if (!pView.isMine) {
			return;
		}
		if (hp.c <= 0) {
			return;
		}
		if (blinkCor != null) {
			return;
		}
		// Example: defense 25 gives f = 0.75, so 40 damage becomes 30 and knockback is cut by a
		// quarter; at defense 100 both become zero.
		float f = (100 - defense.c) / 100;
		_dmg *= f;
        _force *= f;
        if (f <= 0) {
            if (_force.magnitude > 0) {
                t_NoControl = 1;
                t_onGround = 0;
                isOnGround = false;
                rg2d.velocity = _force / mass.c;
            }
        } else {
            if (isLocal) {
                CamEffect.ins.DoHitShake(15, 0.1f, 0.8f, 0.02f, 30);
                UiControl.ins.ApplyBuffEffect(new Color(1, 0, 0, 0.5f), 0.5f);
            }
		    hp.c -= _dmg;
			if (_buffType != 0) {
				pView.RPC("Rpc_addBuff", PhotonTargets.All, _attacker, _buffType, _buffLv);
			}
		    // A surviving pawn is launched by force divided by mass, loses control for 3 s and
		    // blinks for 1 s; if hp is at or below 0, OnDie sends the death to every client.
		    if (hp.c > 0) {
		    	if (_force.magnitude > 0) {
		    		t_NoControl = 3;
		    		t_onGround = 0;
		    		isOnGround = false;
                    rg2d.velocity = _force / mass.c;
		    	}
		    	pView.RPC("Rpc_blink", PhotonTargets.All,  1.0f);
		    } else {
		    	OnDie(Die.Type.OnAttacked, _attacker, _force);
            }
        }
    }

    [PunRPC]
    void Rpc_onDie(int _dieType, PhotonPlayer _killer, Vector3 _force) {
        // Runs on every client: the killer's client adds the kill, 3 gold and its kills property,
        // and the victim's client does the death handling.
        if (_killer == PhotonNetwork.player) {
            s.kills++;
			User.ins.csd.kills++;
			User.ins.csd.gold += 3;
			User.ins.SaveCsd();
			var hashtable = new ExitGames.Client.Photon.Hashtable();
			hashtable.Add("kills", (int)_killer.CustomProperties["kills"] + 1);
			PhotonNetwork.player.SetCustomProperties(hashtable);
        }
        // The dead pawn drops its control, moves to layer 12 and spins away; after the 2-second
        // countdown it respawns at its faction's spawn root and becomes the local control again.
        if (isLocal) {
            enabled = false;
            control.enabled = false;
            gameObject.layer = 12;
            rg2d.freezeRotation = false;
            rg2d.velocity = _force * 0.1f + Vector3.up * 5;
            rg2d.angularVelocity = 1000;
			App.ins.ShowFullScreenAd();
			s.deaths++;
			User.ins.csd.deaths++;
			User.ins.SaveCsd();
			var hashtable = new ExitGames.Client.Photon.Hashtable();
			hashtable.Add("deaths", (int)pView.owner.CustomProperties["deaths"] + 1);
			pView.owner.SetCustomProperties(hashtable);
			GameManager.ins.localCtrl = null;
			Jui.ins.ShowCountDown(JLang.Get("Respawn in", "곧 리스폰됩니다."), 2, () => {
				// 리스폰
				Transform t = Stage.ins.GetSpawnRoot(faction);
				Spawn(t.position, t.rotation);
				GameManager.ins.localCtrl = this;
			});
        }
        // No killer gives a chat message with an empty killer name.
        if (_killer == null) {
            ChatManager.ins.AddMsg(string.Empty, Die.GetChatMsg((Die.Type)_dieType, pView.owner.NickName, string.Empty), ChatType.Notice);
        } else {
            ChatManager.ins.AddMsg(string.Empty, Die.GetChatMsg((Die.Type)_dieType, pView.owner.NickName, _killer.NickName), ChatType.Notice);
        }
    }

	[PunRPC]
	void Rpc_throwMain(int _idx, Vector3 _pos, Quaternion _rot, float _dmg, Vector3 _force, float _speed, float _gFactor) {
		// _idx only names the same prefab on every client because each built shotPs in the same
		// order during Start.
		Shot p = shotPs[_idx];
		Shot shot = PoolManager.ins.GetShot(p, _pos, _rot);
        shot.Init(new DmgInfo() {p = p, from = this, dmg = _dmg, force = _force, speed = _speed});
	}

	[PunRPC]
	void Rpc_crossFadeAni(int _hash, float _transition, int _layer, float _nTime) {
		anim.CrossFade(_hash, _transition, _layer, _nTime);
	}
	#endregion
}
