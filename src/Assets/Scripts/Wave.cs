/*
 * Spawns and runs one enemy wave of goons placed along the segments its groups define. Start waits
 * for level initialization, then checks the character's distance every frame: inside spawnRange it
 * spawns every group once with the goons inactive, inside activateRange it activates them, and
 * outside it deactivates them while the player is alive. Each goon's death event removes it from
 * the shared goons list. When the list empties, the wave notifies Game, its listeners, audio and
 * the camera point, then destroys its child colliders and this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Group
{
  public int meleeGoons = 1;
  public int shurikenGoons = 1;

  public Transform pointA;
  public Transform pointB;

  public bool boss = false;
  public Transform bossSpawn;
}

public class Wave : MonoBehaviour
{
  public delegate void WaveCompletionEvent();
  private WaveCompletionEvent notifyCompletion;
  private List<Goon> goons = new List<Goon>();
  private float minSpawnDistance = 2.0f;
  private Collider[] colliders;
  public FixedCamPoint camPoint = null;

  public float spawnRange = 25.0f;   // distance to spawn the wave
  public float activateRange = 20.0f; // distance to activate the wave
  public Group[] groups;
  public bool requiredForVictory = false;

  public GameObject meleeGoon;
  public GameObject shurikenGoon;
  public GameObject boss;

  private Char c;                      // main character
  private bool spawned = false;
  private bool goonsActive = false;    // goons are activated
  private ManagedClip waveCompleted;
  private Goon bossRef;

  private void OnDrawGizmos()
  {
    Gizmos.color = Color.gray;
    for (int i = 0; i < groups.Length; ++i)
    {
      if (groups[i].pointA != null)
        Gizmos.DrawSphere(groups[i].pointA.position, 0.3f);
      if (groups[i].pointB != null)
        Gizmos.DrawSphere(groups[i].pointB.position, 0.3f);
    }
  }

  private void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.red;
    for (int i = 0; i < groups.Length; ++i)
    {
      if (groups[i].pointA != null)
        Gizmos.DrawSphere(groups[i].pointA.position, 0.3f);
      if (groups[i].pointB != null)
        Gizmos.DrawSphere(groups[i].pointB.position, 0.3f);
    }
  }

  protected IEnumerator Start()
  {
    colliders = GetComponentsInChildren<Collider>();

    // Wait until the LevelInitializer is ready
    yield return LevelInitialization.WaitUntilReady();
    c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
    waveCompleted = ManagedAudio.GetClip("waveCompleted");
    if (requiredForVictory)
    {
      // Only waves flagged as required are registered, so Game can count them toward victory.
      Game.instance.RegisterWave(this);
    }

    for (;;)
    {
      // Squared distance is compared with squared ranges to skip a square root; with spawnRange 25
      // the wave spawns once distSqr drops below 625.
      float distSqr = (c.control.position - transform.position).sqrMagnitude;

      if (!spawned && (distSqr < spawnRange * spawnRange))
      {
        SpawnGoons();
      }
      if (!goonsActive && distSqr < activateRange * activateRange)
      {
        SetGoonActive(true);
      }
      else if (goonsActive && distSqr > activateRange * activateRange && c.player.alive)
      {
        SetGoonActive(false);
      }

      yield return null;
    }
  }

  public Goon GetBoss()
  {
    return bossRef;
  }

  private void GoonDied(Goon goon)
  {
    goons.Remove(goon);
    if (goons.Count <= 0)
    {
      WaveCompleted();
    }
  }

  private void WaveCompleted()
  {
    // Completion is reported before the component removes itself, so Game and listeners see the
    // wave while it still exists.
    Game.instance.RegisterWaveCompleted(this);
    if ( notifyCompletion != null )
    {
      notifyCompletion();
    }
    waveCompleted.PlayOnce();
    if ( camPoint != null )
    {
      camPoint.Disable();
    }
    foreach ( var collider in colliders)
    {
      Destroy( collider );
    }
    // Destroying this component also ends the Start loop, so no further spawning or activation
    // happens.
    Destroy( this );
  }

  private void SetGoonActive(bool state)
  {
    foreach (Goon g in goons)
    {
      if (g == null)
        return;
      // Reactivated goons are restarted.
      g.gameObject.SetActiveRecursively(state);
      if (state)
        g.Restart();
    }
    goonsActive = state;
  }

  private void SpawnGoons()
  {
    foreach (Group group in groups)
    {
      List<Vector3> points = new List<Vector3>();
      for (int i = 0; i < group.meleeGoons; ++i)
      {
        InstantiateGoon(meleeGoon, group, ref points);
      }

      for (int i = 0; i < group.shurikenGoons; ++i)
      {
        InstantiateGoon(shurikenGoon, group, ref points);
      }
      
      if ( group.boss )
      {
        if(group.bossSpawn)
        {
          bossRef = InstantiateGoon(boss, group, ref points, group.bossSpawn.position);
        }
        else
        {
          bossRef = InstantiateGoon(boss, group, ref points);
        }
      }
    }
    spawned = true;
  }

  private Goon InstantiateGoon(GameObject prefab, Group group, ref List<Vector3> points)
  {
    // A group missing either end point spawns nothing, and a boss from it stays null.
    if (group.pointA == null || group.pointB == null)
      return null;

    Vector3 spawnPoint = RandomPoint(group.pointA.position, group.pointB.position);
    int counter = 0;
    // The first goon of a group is accepted at once because the list is empty. Later points are
    // redrawn while within minSpawnDistance (2 units) of a point already used in this group. After
    // 50 invalid tries counter reaches 50 and the goon is skipped.
    while (!ValidateSpawnPoint(spawnPoint, points) && points.Count > 0 && ++counter < 50)
    {
      spawnPoint = RandomPoint(group.pointA.position, group.pointB.position);
    }

    // give up after certain number of failed attempts
    if ( counter >= 50 )
      return null;

    return InstantiateGoon(prefab, group, ref points, spawnPoint);
  }

  private Goon InstantiateGoon(GameObject prefab, Group group, ref List<Vector3> points, Vector3 spawnPoint)
  {
    // Recording the point before instantiating keeps later goons of the same group away from it;
    // the list is per group, so goons from different groups may overlap.
    points.Add(spawnPoint);
    GameObject goonObject = Instantiate(prefab, spawnPoint, Quaternion.identity) as GameObject;
    Goon goon = goonObject.GetComponent<Goon>();
    goon.transform.parent = transform;
    goon.transA = group.pointA;
    goon.transB = group.pointB;
    // Spawning runs once, so each goon gets a distinct id equal to its spawn order.
    goon.id = goons.Count; 
    goons.Add(goon);

    // Goons stay inactive until the player comes within activateRange.
    goon.gameObject.SetActiveRecursively(false);
    goon.deathEvent += GoonDied;
    goon.wave = this;
    
    return goon;
  }

  private Vector3 RandomPoint(Vector3 pointA, Vector3 pointB)
  {
    // A uniform random fraction picks a point on the segment; 0.5 gives the midpoint.
    return Vector3.Lerp(pointA,
                        pointB,
                        UnityEngine.Random.Range(0.0f, 1.0f));
  }

  private bool ValidateSpawnPoint(Vector3 point, List<Vector3> points)
  {
    foreach (Vector3 p in points)
    {
      if (Vector3.Distance(point, p) < minSpawnDistance)
      {
        return false;
      }
    }
    return true;
  }

  public Goon GetClosestFacingFriend(Goon goon)
  {
    Goon closestGoon = null;
    foreach (Goon g in goons)
    {
      // Skips dead goons, the asker itself, and goons behind it: when dir.x is positive, goons to
      // its left are ignored, otherwise goons to its right.
      if (g.dead || g.id == goon.id || (goon.walker.dir.x > 0
            ? g.transform.position.x < goon.transform.position.x
            : g.transform.position.x > goon.transform.position.x))
        continue;

      if (closestGoon == null && g.id != goon.id)
      {
        closestGoon = g;
      }
      else
      {
        if (g.id == goon.id)
          continue;
        float distance = Vector3.Distance(closestGoon.transform.position, goon.transform.position);
        if (Vector3.Distance(g.transform.position, goon.transform.position) < distance)
        {
          closestGoon = g;
        }
      }
    }

    return closestGoon;
  }

  public void TriggerWave()
  {
    foreach (var goon in goons)
    {
      goon.SetState(Goon.State.Seeking);
    }
  }
  
  public void RegisterListner(WaveCompletionEvent evt)
  {
    // Listeners are combined into one multicast delegate and invoked together on completion.
    notifyCompletion += evt;
  }
}
