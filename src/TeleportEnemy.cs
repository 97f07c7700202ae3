/*
 * Drives a 2D rigidbody enemy that hovers near the player, teleports around them and shoots.
 * FixedUpdate steers, caps speed and sets readyToTp. A 0.05 s timer runs HandleTp, which calls
 * Teleport; another 0.05 s timer refreshes the obstacle probe and line of sight. The refreshing,
 * reloading and teleporting flags are cleared by coroutines and gate teleports and shots. A
 * main-menu variant with no player wanders toward random points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeleportEnemy : MonoBehaviour
{
   [Header("Main Menu Settings")]
    public bool mainMenuEnemy;
    private float targetUpdateRate;

    [Header("Special Settings")]
    public bool chaseEnemy;
    public float chargeDistance = 5f;
    public bool shootNormally;
    public bool shootOnTeleport = true;
    public float fireRate = 0.5f;
    public GameObject regularProjectile;
    public GameObject teleportProjectile;
    public Transform[] firePoints;

    [Header("Sound Setup")]
    public AudioSource shootSound;
    public AudioSource teleportSound;

    [Header("Unity Setup")]
   public Rigidbody2D rb;
   public EnemyControl enemyControl;
   public Transform rayPos;
   public GameObject shootEffect;
   public TrailRenderer[] trailRenderers;
   public TrailRenderer[] trails;
   public ParticleSystem teleportIn;
   public ParticleSystem teleportOut;

   [Header("Enemy Settings")]
   public float moveForce = 1f;
   public float maxVelocity = 5f;
   public float fireDistance = 4f;
   public float patrolDistance = 4f;
   public float teleportRate = 1f;
   public float lookSpeed = 8f;

   [Header("Fix a graphic?")]
    public GameObject graphics;

   private GameObject player;
   private bool refreshing = true;
   private bool teleporting = false;
   private bool readyToTp = false;
   private int xSign;
   private int ySign;
   private Vector3 lastPlayerPos;
   private int avoidDir;
   private bool dirChosen;
   private int layerMask;
   private int playerCheckLayerMask;
   private Vector3 playerPos;
   private RaycastHit2D rayHit;
   private RaycastHit2D playerCheck;
   private bool lineOfSight;
   private bool reloading = true;
   private Vector3 targetPos;
   private bool stunSet;
   public float ogTrailTime = 0.4f;

   private void Start()
   {
      // Sets bits for the listed layers and then inverts them, so obstacle raycasts ignore those
      // layers and hit all others.
      layerMask = 1 << 14 | 1 << 16 | 1 << 21 | 1 << 23 | 1 << 24;
      layerMask = ~layerMask;

      // A larger excluded set for the player ray, so fewer layers can block line of sight.
      playerCheckLayerMask = 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 18 | 1 << 19 | 1 << 20 | 1 << 21 | 1 << 22 | 1 << 23 | 1 << 24;
      playerCheckLayerMask = ~playerCheckLayerMask;

      if (mainMenuEnemy)
      {
            targetUpdateRate = Random.Range(1f, 3f);
            // The repeat interval is fixed when this call is made; later values that
            // RandomizeTarget writes to targetUpdateRate do not change it.
            InvokeRepeating("RandomizeTarget", 0, targetUpdateRate);
      }
      else
      {
         // Find returns null if no object is named "Player"; the null branches elsewhere then fall
         // back to playerPos or targetPos.
         player = GameObject.Find("Player");
      }

      if(graphics != null)
      {
         // At 1/120 s the child graphics are reset to world rotation almost every frame, so they
         // stay upright while the root turns.
         InvokeRepeating("FixRotation", 0, 1f / 120);
      }
      InvokeRepeating("CastRays", 0, 0.05f);
      InvokeRepeating("HandleTp", 0, 0.05f);
      // refreshing and reloading start true, so no teleport or shot happens until
      // enemyControl.timeBeforeAttacking has passed.
      StartCoroutine(WaitToAttack());
   
    FacePlayer();
   }

   IEnumerator WaitToAttack()
   {
      yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
      reloading = false;
      refreshing = false;
   }

   void RandomizeTarget()
    {
        // Picks a random wander target with x in [-22, 22] and y in [-4.5, 4.5].
        float randX = Random.Range(-22f, 22f);
        float randY = Random.Range(-4.5f, 4.5f);
        targetPos = new Vector3(randX, randY, 0);
        targetUpdateRate = Random.Range(1f, 3f);
    }

   void CastRays()
   {
      // Short 1.25-unit probe along the facing direction (rayPos.up); FixedUpdate uses its hit to
      // steer sideways.
      rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

      if(player != null)
      {
         CheckLineOfSight();
      }
      else
      {
         // With no player to check, sight is assumed, so range and sight tests in FixedUpdate
         // don't block on it.
         lineOfSight = true;
      }

      ChoseDir();
   }

   void FixRotation()
    {
        graphics.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

   void CheckLineOfSight()
    {
        // Line of sight holds only when the first collider on the unmasked layers between rayPos
        // and the player is tagged Player.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask );

        if(playerCheck && playerCheck.collider.CompareTag("Player"))
      {
         lineOfSight = true;
      }
        else
        {
            lineOfSight = false;
        }
    }

   /// <summary>
   /// Teleports are polled on this timer, not in FixedUpdate; FixedUpdate only raises the flag.
   /// </summary>
   void HandleTp()
   {
      if(readyToTp)
            Teleport();
   }

   void FacePlayer()
   {
      if(player != null)
      {
         playerPos = player.transform.position;
      }

        Vector3 vectorToTarget = playerPos - transform.position;
        float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
        // Atan2 measures from +x, but the sprite faces +y, so 90 is subtracted. A target straight
        // above gives 90 - 90 = 0 degrees.
        Quaternion q = Quaternion.Euler(0, 0, angle - 90 );
        transform.rotation = q;
    }
 
    private void FixedUpdate() {
      // Stays zero if no branch below assigns it.
      Vector3 vectorToTarget = new Vector3();

      if(player != null)
      {
         playerPos = player.transform.position;
         vectorToTarget = playerPos - transform.position;
      }
      else
      {
         if(mainMenuEnemy)
            {
                vectorToTarget = targetPos - transform.position;
            }
            if(!mainMenuEnemy)
            {
                // Without a player, a normal enemy aims at the last playerPos it recorded.
                vectorToTarget = playerPos - transform.position;
            }
      }

      if(!chaseEnemy)
      {
         float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
        Quaternion q = Quaternion.Euler(0, 0, angle - 90 );
        // Eases toward the target angle. With lookSpeed 8 and a 0.02 s step, each step covers 16%
        // of the remaining turn.
        transform.rotation = Quaternion.Lerp(transform.rotation, q, lookSpeed * Time.deltaTime);
      }
        

      // stunSet remembers the last applied state, so trail emission is switched only when stun
      // starts or ends.
      if(enemyControl.stunned && !stunSet)
      {
         stunSet = true;

         for (int i = 0; i < trails.Length; i++)
         {
            trails[i].emitting = false;
         }
      }
      else if(!enemyControl.stunned && stunSet)
      {
         stunSet = false;

         for (int i = 0; i < trails.Length; i++)
         {
            trails[i].emitting = true;
         }
      }

      if(!enemyControl.stunned)
      {
         if(vectorToTarget.magnitude <= fireDistance && !chaseEnemy)
         {
            // A teleport is requested only in range, after the cooldown and with sight; otherwise
            // the request is withdrawn.
            if(!refreshing && lineOfSight)
               readyToTp = true;
            else
               readyToTp = false;

            if(shootNormally && !reloading && lineOfSight)
            {
               // Reload starts before the shot, so reloading is already true and the next
               // FixedUpdate can't fire again.
               StartCoroutine(Reload());
               ShootPlayer(regularProjectile);
            }
            
         }
         else if(chaseEnemy && !refreshing)
         {
            // Chase enemies request a teleport whenever the cooldown is over, ignoring distance
            // and sight.
            readyToTp = true;
         }

         if(vectorToTarget.magnitude <= patrolDistance && lineOfSight)
         {
            // Inside patrolDistance with sight, the enemy backs off at a third of its force
            // (moveForce 1 gives -0.33 along local up); otherwise it pushes forward.
            rb.AddRelativeForce(Vector2.up * -moveForce / 3);
         }
         else
         {
            rb.AddRelativeForce(Vector2.up * moveForce);
         }

         if(rayHit && !rayHit.collider.CompareTag("Player"))
         {
            // avoidDir 0 pushes toward local right and back, and 1 toward local left and back, to
            // slide past a non-player obstacle.
            if(avoidDir == 0)
               rb.AddRelativeForce(new Vector2(moveForce, -moveForce));
            else
               rb.AddRelativeForce(new Vector2(-moveForce, -moveForce));
         }
   
      }

      // The cap halves while stunned: maxVelocity 5 allows 2.5.
      if (rb.velocity.magnitude > (enemyControl.stunned ? maxVelocity / 2 : maxVelocity))
      {
            if(enemyControl.stunned)
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity/2);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
      }
    }

   void Teleport()
   {
      if(!teleporting)
      {
            // The integer Range excludes its maximum, so each roll is 0 or 1 and each sign has an
            // even chance.
            int xSignRoll = Random.Range(0, 2);
         int ySignRoll = Random.Range(0, 2);

         switch(xSignRoll)
         {
            case 0:
            xSign = 1;
            break;

            case 1:
            xSign = -1;
            break;
         }

         switch(ySignRoll)
         {
            case 0:
            ySign = 1;
            break;

            case 1:
            ySign = -1;
            break;
         }

         if(player != null)
         {
         
            // If the player is gone, the previous position is reused; it starts at the origin.
            lastPlayerPos = player.transform.position;
         }
         Vector3 tpPos;

         // The x offset is always 0.5 to 1 distance units away on the chosen side. The y factor
         // runs from -0.5 to 1, so y can land on either side. With patrolDistance 4, xSign -1 and
         // a roll of 0.75, x = player.x - 3.
         if(!chaseEnemy)
             tpPos = new Vector3(lastPlayerPos.x + Random.Range(0.5f, 1) * patrolDistance * xSign, lastPlayerPos.y + Random.Range(-0.5f, 1) * patrolDistance * ySign, 0);
            else
             tpPos = new Vector3(lastPlayerPos.x + Random.Range(0.5f, 1) * chargeDistance * xSign, lastPlayerPos.y + Random.Range(-0.5f, 1) * chargeDistance * ySign, 0);

         // A blocked spot changes nothing. readyToTp stays set, so the next 0.05 s tick retries
         // with a new random spot.
         if(CheckIfCanTeleport(tpPos))
         {

            readyToTp = false;
            // Blocks re-entry until RefreshTeleport clears it.
            teleporting = true;

            if(shootOnTeleport)
               ShootPlayer(teleportProjectile);
            
         for (int i = 0; i < trailRenderers.Length; i++)
         {
            // A trail time of 0 clears the trails so no streak is drawn across the jump;
            // ResetTrail restores ogTrailTime 0.1 s later.
            trailRenderers[i].time = 0;
         }

         teleportSound.Play();
         // Effects are placed at the old position before the move and at the new position after
         // it.
         Instantiate(teleportIn, transform.position, Quaternion.identity);
         transform.position = tpPos;
         Instantiate(teleportOut, transform.position, Quaternion.identity);

         StartCoroutine(ResetTrail());
         StartCoroutine(RefreshTeleport());

         if(chaseEnemy)
         {
            // FixedUpdate never rotates chase enemies, so each chase teleport stops the enemy and
            // snaps it to face the player.
            rb.velocity = new Vector3(0, 0, 0);
            FacePlayer();
         }
         }

      }

   }

   IEnumerator ResetTrail()
   {
      yield return new WaitForSeconds(0.1f);

      for (int i = 0; i < trailRenderers.Length; i++)
         {
            trailRenderers[i].time = ogTrailTime;
         }
   }

   bool CheckIfCanTeleport(Vector3 location)
   {
      // Any collider within 0.5 units of the spot rejects it.
      Collider2D[] results = Physics2D.OverlapCircleAll(location, 0.5f);

      if(results.Length >= 1)
      {
         return false;
      }

      return true;
   }

   void ShootPlayer(GameObject projectile)
   {
      shootSound.Play();

      for (int i = 0; i < firePoints.Length; i++)
      {
         Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, 0.1f), Quaternion.identity);
            GameObject shot = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            // Each projectile prefab needs an EnemyProjectile component; it receives
            // enemyControl.bulletDamage.
            shot.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
      }
   }

   IEnumerator RefreshTeleport()
   {
      refreshing = true;

      // The cooldown is 1 / teleportRate seconds: a rate of 1 waits 1 s and 0.5 waits 2 s.
      yield return new WaitForSeconds(1 / teleportRate);

      // readyToTp is left to FixedUpdate, which checks range and line of sight.
      refreshing = false;
      teleporting = false;
   }

   IEnumerator Reload()
   {
      reloading = true;

      // A fireRate of 0.5 gives 2 s between regular shots.
      yield return new WaitForSeconds(1 / fireRate);

      reloading = false;
   }

    void ChoseDir()
   {
      if(!dirChosen)
      {
      RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
      RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

      // A ray that hits nothing has all the room there is, not distance 0.
      if (!hitRight) hitRight.distance = Mathf.Infinity;
      if (!hitLeft) hitLeft.distance = Mathf.Infinity;

      // Avoidance turns toward the side with more room. Equal distances keep the previous
      // avoidDir, which starts at 0.
      if(hitRight.distance > hitLeft.distance)
         avoidDir = 0;

      if(hitLeft.distance > hitRight.distance)
         avoidDir = 1;

      if(!dirChosen)
         StartCoroutine(CheckIfDirWorks());
      }
   }

   IEnumerator CheckIfDirWorks()
   {
      // Set before the wait, so ChoseDir keeps its choice and skips new side rays for 4 s.
      dirChosen = true;

      yield return new WaitForSeconds(4f);

      dirChosen = false;
   }
}
