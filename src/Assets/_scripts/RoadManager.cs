/*
 * Runs the endless scrolling road and the oncoming traffic around the character. Start lays
 * visibleSegments road pieces end to end, centred on the character's x plus offsetRoadX, and
 * starts UpdateSegments. Each frame that coroutine updates every segment and appends one new
 * random segment after the last for each one removed through RemoveSegment. Each opposing lane
 * gets an initial scatter of spaced cars plus a coroutine that keeps spawning cars at the window's
 * edge, and cars use isInRange to decide when to disappear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadManager : MonoBehaviour {

    public string soundLoop;

	public bool useScrollingRoad = true;
	public GameObject[] roadSegments;
	public float speed = 20f;
	public int visibleSegments = 5;
	public float offsetRoadX = 200f;
	public float roadY;
	public float roadZ;
	public float segmentLenght = 100f;

	public bool useOpposingTraffic = true;
	public GameObject[] opposingTraffic;
	public OpposingLane[] opposingLanes;
    private float minDistBetweenCars = 30f;

	private List<RoadSegment> segments = new List<RoadSegment> ();
	private int segmentsToBeAdded = 0;
	private Char c;

    /// <summary>
    /// Half the length covered by the visible segments: 100 × 5 / 2 = 250 with the defaults, so the
    /// window spans centre ± 250.
    /// </summary>
    private float range { 
        get {
            return segmentLenght * visibleSegments / 2f;
        }
    }

    /// <summary>
    /// segments must not be empty when this is read.
    /// </summary>
    private RoadSegment lastSegment { 
        get {
            return segments[segments.Count - 1];
        }
    }

    private void Start() {
		c = GameObject.FindGameObjectWithTag ("Char").GetComponent<Char> ();
        if (useScrollingRoad) {
            // Example: character at x 0, offset 200 and range 250 give a first segment at -50,
            // then 50, 150, 250 and 350.
            float firstXPos = (c.control.position.x + offsetRoadX) - range;
            for (int i = 0; i < visibleSegments; i++) {
                InstantiateSegment(firstXPos);
                firstXPos += segmentLenght;
            }
            StartCoroutine(UpdateSegments());
        }

		if (useOpposingTraffic) {
			InitOppTraffic();
		}
        // An empty soundLoop means no looping sound is played.
        if (soundLoop != string.Empty) {
            ManagedAudio.GetClip(soundLoop).PlayLooping();
        }
    }

    private IEnumerator UpdateSegments() {
        while (true) {

            foreach (RoadSegment segment in segments) {
                segment.UpdateSegment();
            }

            // New segments are added after the foreach, so the list is not extended while it is
            // being iterated; the count builds up from RemoveSegment calls.
            int added = 0;
            while (added < segmentsToBeAdded) {
                AddSegment();
                added++;
            }
            segmentsToBeAdded = 0;
            yield return null;
        }
    }

    private void InstantiateSegment(float xPos) {
        GameObject prefab = RandomSegment();
        GameObject seg_go = (GameObject)Instantiate(prefab, new Vector3(xPos, roadY, roadZ), prefab.transform.rotation) ;
        seg_go.transform.parent = transform;
        // RoadSegment is added at runtime and handed this manager, so the prefabs don't need to
        // carry it.
        RoadSegment seg = seg_go.AddComponent<RoadSegment>();
        seg.Initialize(this);
        segments.Add(seg);
    }

    private void AddSegment() {
        InstantiateSegment(lastSegment.transform.position.x + segmentLenght);
    }

    private GameObject RandomSegment() {
        return roadSegments[Random.Range(0, roadSegments.Length)];
    }

    /// <summary>
    /// Only drops the list entry and queues one replacement, which the next UpdateSegments frame
    /// appends after the current last segment.
    /// </summary>
    public void RemoveSegment(RoadSegment rs) {
        segments.Remove(rs);
        segmentsToBeAdded += 1;
    }

    /// <summary>
    /// A car with positive dir stays in range until it passes the window's left edge, and a car
    /// with negative dir until the right edge. Example: with centre 200 and range 250, a
    /// positive-dir car at x -60 is out, since the left edge is -50.
    /// </summary>
    public bool isInRange(Vector3 pos, float dir) {

        if (dir > 0f) {
            return pos.x > (c.control.position.x + offsetRoadX) - range;
        } else {
            return pos.x < (c.control.position.x + offsetRoadX) + range;
        }
    }

	private void InitOppTraffic(){
		foreach (OpposingLane lane in opposingLanes) {
			// Random.Range with int arguments excludes the maximum, hence the +1, so 1..1 always
			// gives exactly 1 car.
			int carAmount = Random.Range(lane.initMinCars, lane.initMaxCars + 1);
			
			List<Vector3> points = new List<Vector3>();

			for (int i = 0; i < carAmount; i++) {
				Vector3 cPoint = FindValidPoint(points, lane.offsetZ);
				
				// Vector3.zero means no well-spaced point was found, and that car is skipped.
				if (cPoint != Vector3.zero) {
					InstantiateCar(opposingTraffic[Random.Range(0, opposingTraffic.Length)],  cPoint, lane.speed);
					points.Add(cPoint);
				}
			}

			StartCoroutine(KeepSpawningTraffic(lane.minSpawnDelay, lane.maxSpawnDelay, lane.offsetZ, lane.speed));
		}
    }

	private IEnumerator KeepSpawningTraffic(float minTime, float maxTime, float zPos, float speed){
		while (true) {
			yield return new WaitForSeconds(Random.Range(minTime, maxTime));
			
			float xPos = 0;
			// Cars spawn at the edge they move away from: positive speed starts at the right edge
			// because those cars travel toward negative x.
			if (speed > 0f) {
				xPos = (c.control.position.x + offsetRoadX) + range;	
			} else {
				xPos = (c.control.position.x + offsetRoadX) - range;
			}

            InstantiateCar(opposingTraffic[Random.Range(0, opposingTraffic.Length)], new Vector3(xPos,roadY,zPos), speed);
		}
	}

	private void InstantiateCar(GameObject car, Vector3 location, float speed){
		GameObject c_go = (GameObject)Instantiate(car, location, car.transform.rotation);
		c_go.transform.parent = transform;
		
		OpposingTraffic traffic = c_go.AddComponent<OpposingTraffic>();
		traffic.Initialize(this, speed);
	}

	/// <summary>
	/// Picks random x values across the window on the lane's z until one lies farther than
	/// minDistBetweenCars from the nearest earlier car, giving up with Vector3.zero once the try
	/// count reaches 20.
	/// </summary>
	private Vector3 FindValidPoint (List<Vector3> otherCars, float offsetZ) {

        Vector3 from = new Vector3((c.control.position.x + offsetRoadX) - range, roadY, offsetZ);
        Vector3 to = new Vector3((c.control.position.x + offsetRoadX) + range, roadY, offsetZ);

        Vector3 result = Vector3.zero;
        int tries = 0;
        while ((!isValidPoint(result, otherCars.ToArray(), minDistBetweenCars) && ++tries < 20) || result == Vector3.zero) {
            result =  new Vector3(Random.Range(from.x, to.x), from.y, from.z);
        }
        if (tries >= 20) return Vector3.zero;
        return result;
    }

    /// <summary>
    /// Finds the stored point nearest to point and accepts it if that distance exceeds distBetween;
    /// an empty list always accepts.
    /// </summary>
    private bool isValidPoint(Vector3 point, Vector3[] points, float distBetween) {
        Vector3 near = Vector3.zero;

        foreach (Vector3 p in points) {
            if (near == Vector3.zero) {
                near = p;
            } else {
                if (Vector3.Distance(p, point) < Vector3.Distance(near, point)) {
                    near = p;
                }
            }
        }

        return points.Length == 0 || Vector3.Distance(near, point) > distBetween;
    }
}
