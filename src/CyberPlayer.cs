/*
 * Moves the player ship forward and, while a touch is held on the left or right half of the
 * screen, turns it that way. Movement only runs while CyberManager.GameRunning is true. Trigger
 * contacts decide outcomes: monsters, floor and spent collectibles start PlayerDied, while lit
 * collectibles are reported to HitCollectible. CyberManager drives the lifecycle through Reset,
 * ChangeActive, SpawnIn, MoveForward and IncreaseSpeed.
 */
using UnityEngine;

public class CyberPlayer : MonoBehaviour {
	
	public Collider collide;
	public float speed;
	public float rotationSpeed;
	public float maxSpeed;
	public float maxRotationSpeed;
	
	/// <summary>
	/// Working speeds, reset to the base values in Reset and multiplied by IncreaseSpeed each
	/// round.
	/// </summary>
	float currentSpeed;
	float currentRotationSpeed;
	
	public GameObject spawnFX;
	
	public GameObject deathFX;
    public AudioSet explodeSFX;
    public AudioSet collectSFX;
    public AudioSet turnSFX;
    public AudioSet warpSFX;
	
	bool isDead;
	public bool IsDead {
		get { return isDead; }
	}
	
	bool moveForward = true;
	public bool MoveForward {
		set { moveForward = value; }
	}

    /// <summary>
    /// Accumulated yaw in degrees, rebuilt into a rotation each frame; Reset sets it to 0.
    /// </summary>
    float currentRotation;
	
    /// <summary>
    /// Time after which the turn sound may play again, so rapid taps do not stack sounds.
    /// </summary>
    float turnSFXcooldownTimer;
	public float turnCooldownTime;
	bool turningLeft;
	bool turningRight;

    public float increaseSpeedFactor;

	public GameObject[] playerArt;
	
	/// <summary>
	/// With a speed of 10, a factor of 1.2 and a max of 13, speed goes 10 → 12 → 13 (14.4 clamped).
	/// Rotation speed follows the same rule.
	/// </summary>
	public void IncreaseSpeed() {
	
		if (currentSpeed < maxSpeed) {
			currentSpeed *= increaseSpeedFactor;
			if (currentSpeed > maxSpeed) {
				 currentSpeed = maxSpeed;
			}
		}
		
		if (currentRotationSpeed < maxRotationSpeed) {
			currentRotationSpeed *= increaseSpeedFactor;
			if (currentRotationSpeed > maxRotationSpeed) {
				 currentRotationSpeed = maxRotationSpeed;
			}
		}
	}
	
	/// <summary>
	/// Activating does not clear isDead or re-enable the collider; only Reset does.
	/// </summary>
	public void ChangeActive(bool on) {
		for (int i = 0; i < playerArt.Length; ++ i) {
			playerArt[i].SetActive(on);
		}
		
		if (!on) {
			isDead = true;
			collide.enabled = false;
		}
	}
	
	public void SpawnIn() {
        Instantiate(spawnFX, transform.position, Quaternion.identity);
        warpSFX.Play();
	}
	
    /// <summary>
    /// Places the ship at a fixed start pose with moveForward false, so it stays still until
    /// CyberManager sets MoveForward.
    /// </summary>
    public void Reset() {
        moveForward = false;
        isDead = false;
        collide.enabled = true;
        currentSpeed = speed;
        currentRotationSpeed = rotationSpeed;
        transform.position = new Vector3(0, 1, -6);
        transform.rotation = Quaternion.Euler(0, 0, 0);
        currentRotation = 0;
		turningLeft = false;
		turningRight = false;
    }

	void ReleasedButton() {
        if (!isDead && Singleton<CyberManager>.Instance.GameRunning) {
            moveForward = true;
            turningLeft = false;
            turningRight = false;
        }
	}
	
	void PressedButton(TouchInput.TouchRecord touch) {
        if (!isDead && Singleton<CyberManager>.Instance.GameRunning) {
            if (turnSFXcooldownTimer < Time.time) {
                turnSFX.Play();
                turnSFXcooldownTimer = turnCooldownTime + Time.time;
            }

            if (touch != null) {
                // Screen.width / 2 is integer division: on a 1080-wide screen, touches left of x
                // 540 turn left.
                if (touch.position.x < Screen.width / 2) {
                    turningLeft = true;
                    turningRight = false;
                }
                else {
                    turningLeft = false;
                    turningRight = true;
                }
            }
        }
	}

    void Start() {
        moveForward = false;
        currentSpeed = speed;
        currentRotationSpeed = rotationSpeed;
    }

    void Update() {	
        if (Singleton<CyberManager>.Instance.GameRunning) {
            if (moveForward) {
                transform.Translate(Vector3.forward * (currentSpeed * Time.deltaTime));
            }

            if (isDead) {
                // After death, speed eases toward zero, giving a short glide; this step is not
                // scaled by deltaTime.
                currentSpeed = Mathf.Lerp(currentSpeed, 0, Time.deltaTime * 1.5f);
                transform.Translate(Vector3.forward * currentSpeed / 100);
            }
        }
			
        if (!isDead) {		
			TouchInput.TouchRecord touch = Singleton<TouchInput>.Instance.GetFirstGameRegionTouch();
			if (touch != null) {
				if (TouchInput.TouchTriggered(touch)) {
					PressedButton(touch);
				} else if (TouchInput.TouchReleased(touch)) {
					ReleasedButton();
				}
			}

			if (turningLeft) {
				// The sign of the rotation speed is forced by direction, so one magnitude serves
				// both turns.
				currentRotationSpeed = -Mathf.Abs(currentRotationSpeed);
				currentRotation += currentRotationSpeed * Time.deltaTime;
				transform.rotation = Quaternion.Euler(transform.rotation.x, currentRotation, transform.rotation.z);
			}
			else if (turningRight) {
				currentRotationSpeed = Mathf.Abs(currentRotationSpeed);
				currentRotation += currentRotationSpeed * Time.deltaTime;
				transform.rotation = Quaternion.Euler(transform.rotation.x, currentRotation, transform.rotation.z);
			}
		}
	}

	void OnTriggerEnter(Collider other) {
		// StartCoroutine runs PlayerDied up to its first yield at once, so isDead is set before
		// another trigger can trigger a second death.
		if (isDead)
			return;
		
		Logger.Log("player hit " + other.gameObject.name);

        if (other.gameObject.tag == "Monster") {
			if (deathFX) 
				Instantiate(deathFX, transform.position, Quaternion.identity);
			
            explodeSFX.Play();
            StartCoroutine(Singleton<CyberManager>.Instance.PlayerDied());
		}
		else if (other.gameObject.tag == "Health") {
			
			CyberCollectible cc = other.gameObject.GetComponent<CyberCollectible>();
			if (cc) {
				if (cc.GetState == CyberCollectible.CollectibleState.on) {
					Singleton<CyberManager>.Instance.HitCollectible(cc);
                    collectSFX.Play(other.transform);
				}
				else if (cc.GetState == CyberCollectible.CollectibleState.off) {
					explodeSFX.Play();
				
					if (deathFX) 
						Instantiate(deathFX, transform.position, Quaternion.identity);
					
					StartCoroutine(Singleton<CyberManager>.Instance.PlayerDied());
				}
			}		
			
		}
		else if (other.gameObject.tag == "Floor") {
            explodeSFX.Play();

            if (deathFX)
				Instantiate(deathFX, transform.position, Quaternion.identity);
			
            StartCoroutine(Singleton<CyberManager>.Instance.PlayerDied());
		}
	}
	
}
