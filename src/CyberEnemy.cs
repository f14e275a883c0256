/*
 * Moves an enemy straight ahead at a random speed, on a heading aimed roughly at the player, and
 * only while the manager reports the game as running. Touching a Player, Floor or Attack collider
 * removes it from the manager and destroys it with effects. A non-waiting Health pillar, or any
 * other collider, turns it around by 180°.
 */
using UnityEngine;

public class CyberEnemy : MonoBehaviour {

    public float highSpeed;
    public float lowSpeed;
    private float speed;

    public AudioSet explodeSFX;

    public float angleVariation;

    public GameObject deathFX;

    public ParticleSystem crazyParticles;
    public ParticleSystem billboardParticle;

    // Use this for initialization
    void Start()
    {
        speed = Random.Range(lowSpeed, highSpeed);

        this.transform.LookAt(Singleton<CyberManager>.Instance.player.transform.position, Vector3.up);

        float angle = this.transform.eulerAngles.y;

        // For example, a facing of 90 with angleVariation 15 gives a random heading between 75 and
        // 105.
        float rndAngle = Random.Range(angle - angleVariation, angle + angleVariation);

        transform.rotation = Quaternion.Euler(0, rndAngle, 0);

        // With fewer than 6 enemies the crazy particles emit. Above 20, billboard emission is
        // turned off. From 6 to 20, billboard emission is left as set.
        if (Singleton<CyberManager>.Instance.GetNumEnemies() < 6)
        {
            crazyParticles.enableEmission = true;
        }
        else
        {
            crazyParticles.enableEmission = false;
        }

        if (Singleton<CyberManager>.Instance.GetNumEnemies() > 20)
        {
            billboardParticle.enableEmission = false;
        }
    }

    // Update is called once per frame
    void Update () {        
        if (Singleton<CyberManager>.Instance.GameRunning)
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }
    }

    public void KillEnemy()
    {
        if (deathFX)
        {
            GameObject fx = Instantiate(deathFX, transform.position, Quaternion.identity) as GameObject;
        
            // The sound is played at the effect's transform, so no explosion sound plays when
            // deathFX is unset.
            explodeSFX.Play(fx.transform);
        }

        Destroy(gameObject);
    }
    
    void OnTriggerEnter(Collider other)
    {        
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Floor" || other.gameObject.tag == "Attack")
        {
            // The enemy is removed from the manager before it is destroyed, which keeps the
            // manager's enemy count in step.
            Singleton<CyberManager>.Instance.RemoveEnemy(gameObject);
            KillEnemy();
        }
        else if (other.gameObject.tag == "Health")
        {
            CyberCollectible collectible = other.gameObject.GetComponent<CyberCollectible>();

            // Waiting pillars let enemies pass through, while on and off pillars turn them back.
            if (collectible && collectible.GetState != CyberCollectible.CollectibleState.waiting)
            {                
                float angle = transform.eulerAngles.y;
                transform.rotation = Quaternion.Euler(0, angle - 180f, 0);
            }
        }
        else
        {
            float angle = transform.eulerAngles.y;
            transform.rotation = Quaternion.Euler(0, angle - 180f, 0);
        }
    }
}
