/*
 * Plays an endless driving scene in which the ground scrolls toward the camera under a running
 * truck animation. Start gathers the children of Roads and of the three groups under OtherObject.
 * It takes the first road's position as the respawn point and the last road's z as the recycle
 * line, then starts ObjectCreate. That coroutine activates hidden zombies, cars and rocks one at a
 * time at random intervals and adds them to moveObject. Update moves those objects in step with
 * the roads each frame and loops each one back once it passes the recycle line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroStoryProduction : MonoBehaviour
{
    public Animator iceCreamTruckAnim;

    GameObject[] roads = null;
    GameObject[] zombies = null;
    GameObject[] cars = null;
    GameObject[] rocks = null;
    Vector3 roadSpawn = Vector3.zero;
    /// <summary>
    /// Z value below which roads and spawned objects are sent back to roadSpawn; it is the starting
    /// z of the last road child.
    /// </summary>
    float ObjectDeadZone = 0.0f;
    /// <summary>
    /// Distance moved per frame, not per second, so at 60 fps the default 0.05 covers 3 units a
    /// second.
    /// </summary>
    public float mapMoveSpeed = 0.05f;

    List<GameObject> moveObject = new List<GameObject>();
    bool isGroundMove = true;

    void Start()
    {
        roads = new GameObject[transform.Find("Roads").childCount];
        zombies = new GameObject[transform.Find("OtherObject/Zombies").childCount];
        cars = new GameObject[transform.Find("OtherObject/Cars").childCount];
        rocks = new GameObject[transform.Find("OtherObject/Rocks").childCount];

        for (int i = 0; i < roads.Length; i++)
        {
            roads[i] = transform.Find("Roads").GetChild(i).gameObject;
        }
        for (int i = 0; i < zombies.Length; i++)
        {
            zombies[i] = transform.Find("OtherObject/Zombies").GetChild(i).gameObject;
        }
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i] = transform.Find("OtherObject/Cars").GetChild(i).gameObject;
        }
        for (int i = 0; i < rocks.Length; i++)
        {
            rocks[i] = transform.Find("OtherObject/Rocks").GetChild(i).gameObject;
        }

        // Needs at least one road child. Hierarchy order decides which road marks the spawn point
        // and which marks the recycle line.
        roadSpawn = roads[0].transform.position;
        ObjectDeadZone = roads[roads.Length - 1].transform.position.z;

        StartCoroutine("ObjectCreate");
        iceCreamTruckAnim.Play("run");
    }

    void Update()
    {
        if (isGroundMove)
        {
            RoadUpdate();
            ObjectUpdate();
        }
    }

    void RoadUpdate()
    {
        for (int i = 0; i < roads.Length; i++)
        {
            // Translate here works in the road's local axes, while ObjectUpdate moves objects
            // along world z.
            roads[i].transform.Translate(new Vector3(0, 0, -mapMoveSpeed));
            if (roads[i].transform.position.z < ObjectDeadZone)
            {
                // The road snaps to the whole spawn position, x and y included, not just its z.
                roads[i].transform.position = roadSpawn;
            }
        }
    }

    void ObjectUpdate()
    {
        for (int i = 0; i < moveObject.Count; i++)
        {
            moveObject[i].transform.Translate(new Vector3(0, 0, -mapMoveSpeed), Space.World);
            if (moveObject[i].transform.position.z < ObjectDeadZone)
            {
                // Loops back to the road's respawn z, as the road pieces do, with a new x and turn.
                Vector3 p = moveObject[i].transform.position;
                moveObject[i].transform.position = new Vector3(p.x, p.y, roadSpawn.z);
                RandomPosNRotate(moveObject[i]);
            }
        }
    }

    void RandomPosNRotate(GameObject go)
    {
        // Range with int arguments excludes the upper bound, so this is 0 or 1, which picks the
        // left or right band. The resulting x is never between -2 and 2.
        int randomPos = UnityEngine.Random.Range(0, 2);
        float posX = 0;
        if (randomPos == 1)
        {
            posX = UnityEngine.Random.Range(-6.5f, -2.0f);
        }
        else
        {
            posX = UnityEngine.Random.Range(2.0f, 6.5f);
        }
        Vector3 v = go.transform.position;
        go.transform.position = new Vector3(posX, v.y, v.z);

        float rot = UnityEngine.Random.Range(0.0f, 360.0f);
        // Rotate adds to the current rotation, so each recycle turns the object by a further
        // random yaw.
        go.transform.Rotate(new Vector3(0, rot, 0));
    }

    IEnumerator ObjectCreate()
    {
        int lastZombie = 0;
        int lastCar = 0;
        int lastRock = 0;

        bool zombieEnd = false;
        bool carEnd = false;
        bool rockEnd = false;

        bool isQuit = false;
        while (!isQuit)
        {
            // The exit is checked only at the top of an iteration, once all three groups have been
            // found empty.
            if (zombieEnd && carEnd && rockEnd)
            {
                isQuit = true;
            }

            float randTime = UnityEngine.Random.Range(2.0f, 4.0f);
            int randNum = UnityEngine.Random.Range(0, 3);

            GameObject go = null;

            if (randNum == 0)
            {
                if (lastZombie < zombies.Length)
                {
                    go = zombies[lastZombie];
                    zombies[lastZombie].SetActive(true);
                    moveObject.Add(zombies[lastZombie]);
                    lastZombie++;

                }
                else
                {
                    zombieEnd = true;
                    // Drawing an exhausted group sets its flag and retries at once without
                    // waiting, so only real spawns are followed by a 2 to 4 second pause.
                    continue;
                }
            }
            else if (randNum == 1)
            {
                if (lastCar < cars.Length)
                {
                    go = cars[lastCar];
                    cars[lastCar].SetActive(true);
                    moveObject.Add(cars[lastCar]);
                    lastCar++;
                }
                else
                {
                    carEnd = true;
                    continue;
                }
            }
            else if (randNum == 2)
            {
                if (lastRock < rocks.Length)
                {
                    go = rocks[lastRock];
                    rocks[lastRock].SetActive(true);
                    moveObject.Add(rocks[lastRock]);
                    lastRock++;
                }
                else
                {
                    rockEnd = true;
                    continue;
                }
            }

            RandomPosNRotate(go);

            yield return new WaitForSeconds(randTime);
        }
    }
}
