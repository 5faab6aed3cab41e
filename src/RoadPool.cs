/*
 * Runs an endless road. Cubes and coins move toward negative z each frame, and any that pass z -3
 * are recycled: cubes into a local reserve list and coins into the CoinPool. StartRound lays four
 * start cubes and starts the speed loop. Update then adds a cube ahead of the last one, and the
 * FailAction event returns every cube and coin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadPool : MonoBehaviour 
{
    [SerializeField] Transform ObjectsInWorld;
    [SerializeField] Transform reserve;
    [SerializeField] GameObject Prefab;
    [SerializeField] CoinPool coinPool;

    /// <summary>
    /// Hidden cubes kept for reuse and taken from the end; the reserve Transform is only their
    /// scene parent.
    /// </summary>
    List<Transform> Reserve = new List<Transform>();
    List<Transform> Coins = new List<Transform>();
    List<Transform> Cubes = new List<Transform>();

    float cur_speed;
    public float CUR_SPEED { get { return cur_speed; } }
    int run_points;
    int RUN_POINTS { get { return run_points; } }

    /// <summary>
    /// Column of the last spawned cube on x; each side step moves it by one, and StopRound resets
    /// it to 0.
    /// </summary>
    int last_x_pos = 0;

    Transform lastCube;

    /// <summary>
    /// Update adds one cube per frame while the last cube's z is below this value, so the road
    /// keeps reaching about 50 units ahead.
    /// </summary>
    int RespownPosition = 50;

    float step;

    void Awake()
	{
        GameController.FailAction += OnLose;
	}

	void OnDestroy()
	{
		GameController.FailAction -= OnLose;
	}

	void Update () 
    {        
        // cur_speed is a distance per fixed step, scaled to this frame: with 0.05, fixedDeltaTime
        // 0.02 and a 0.016 second frame, each object moves 0.04 back.
        step = cur_speed * Time.deltaTime / Time.fixedDeltaTime;

        for (int i = 0; i < Cubes.Count; i++)
        {
            Cubes[i].position += Vector3.forward * -1 * step;
            if (Cubes[i].position.z < -3)
            {
                ReturnToReserve(Cubes[i]);
                // The index steps back after removal so the element shifted into slot i is not
                // skipped.
                Cubes.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < Coins.Count; i++)
        {
            Coins[i].position += Vector3.forward * -1 * step;
            if (Coins[i].position.z < -3)
            {
                coinPool.ReturnToPool(Coins[i].gameObject);
                Coins.RemoveAt(i);
                i--;
            }
        }
        
        if (lastCube != null)
        {
            if (lastCube.position.z < RespownPosition)
            {
                AddCube();
            }
        }
    }

    IEnumerator IncreaseSpeed()
    {        
        // StartCoroutine runs this up to its first yield at once, so the speed right after
        // StartRound is 0.05; it then rises by 0.001 every ten seconds, reaching 0.06 after 100
        // seconds.
        cur_speed = 0.05f;
        while (true)
        {
            yield return new WaitForSeconds(10);
            cur_speed += 0.001f;
        }        
    }   

    public void StartRound()
    {
        StopAllCoroutines();
        cur_speed = 0.03f;
        run_points = 0;
        StartCoroutine(IncreaseSpeed());
        CreateRoadStart();
    }

    public void StopRound()
    {
        // With no last cube, Update stops extending the road and the next AddCube starts at the
        // origin; OnLose clears the cubes themselves.
        lastCube = null;
        last_x_pos = 0;
    }

    public void AddCube()
    {
        Transform newCube = GetFromReserve();
        if (lastCube != null)
        {
            // Only a roll of 4 out of 0 to 4 shifts the new cube in place at the last cube's z, so
            // four cubes in five simply go one unit further along z.
            if (Random.Range(0, 5) > 3)
            {
                // A shift goes sideways on 3 rolls in 5, or always when the last cube is raised;
                // otherwise it goes one unit up. Side steps go left or right at even odds. Side
                // and forward cubes sit at y 0, so height never passes 1.
                if (Random.Range(0, 5) > 1 || lastCube.position.y > 0)
                {
                    if (Random.Range(5, 7) == 5)
                    {
                        last_x_pos -= 1;
                    }
                    else
                    {
                        last_x_pos += 1;
                    }
                    newCube.position = Vector3.forward * lastCube.position.z + Vector3.right * last_x_pos;
                }
                else
                {
                    newCube.position = Vector3.forward * lastCube.position.z + Vector3.right * last_x_pos + Vector3.up;
                }
            }
            else
            {
                newCube.position = Vector3.forward * (lastCube.position.z + 1) + Vector3.right * last_x_pos;
            }
        }
        else
        {
            newCube.position = Vector3.zero;
        }

        // coins
        if (UnityEngine.Random.Range(0, 5) == 0)
        {
            // With a 1 in 5 chance, a coin is placed 0.75 above and 0.5 ahead of the new cube and
            // moves with the road.
            var coin = coinPool.GetCoin(); 
            coin.transform.position = newCube.position + Vector3.up * 0.75f + Vector3.forward * 0.5f;
            coin.SetActive(true);

            Coins.Add(coin.transform);
        }

        newCube.gameObject.GetComponent<Renderer>().enabled = true;            
        newCube.parent = ObjectsInWorld;
        lastCube = newCube;
        Cubes.Add(newCube);
    }

    public void ReturnToReserve(Transform transform)
    {
        transform.gameObject.GetComponent<Renderer>().enabled = false;
        transform.position = Vector3.forward * -10;
        transform.parent = reserve;
        if (!Reserve.Contains(transform))
        {
            Reserve.Add(transform);
        }
    }

    public Transform GetFromReserve()
    {
        if (Reserve.Count == 0)
        {
            Transform newTransform = Instantiate(Prefab).transform;
            newTransform.gameObject.GetComponent<Renderer>().enabled = false;
            return newTransform;
        }
        else
        {
            Transform res = Reserve[Reserve.Count - 1];
            Reserve.RemoveAt(Reserve.Count - 1);
            return res;
        }
    }

    void OnLose()
    {
        foreach (Transform t in Cubes)
        {
            ReturnToReserve(t);
        }
        // The list is cleared after the loop, since removing items while enumerating with foreach
        // would throw.
        Cubes.Clear();

        foreach (Transform t in Coins)
        {
            coinPool.ReturnToPool(t.gameObject);
        }
        Coins.Clear();
    }

    void CreateRoadStart()
    {
        Transform roadStart = GetFromReserve();
        // Four cubes at z -0.5 to 2.5 form the start; the last becomes lastCube, so Update
        // continues the road from it.
        roadStart.position = (Vector3.forward * -0.5f);
        roadStart.gameObject.GetComponent<Renderer>().enabled = true;
        Cubes.Add(roadStart);

        Transform roadStart1 = GetFromReserve();
        roadStart1.position = (Vector3.forward * 0.5f);
        roadStart1.gameObject.GetComponent<Renderer>().enabled = true;
        Cubes.Add(roadStart1);

        Transform roadStart2 = GetFromReserve();
        roadStart2.position = (Vector3.forward * 1.5f);
        roadStart2.gameObject.GetComponent<Renderer>().enabled = true;
        Cubes.Add(roadStart2);

        Transform roadStart3 = GetFromReserve();
        roadStart3.position = (Vector3.forward * 2.5f);
        roadStart3.gameObject.GetComponent<Renderer>().enabled = true;
        Cubes.Add(roadStart3);
        lastCube = roadStart3;
    }

    #region Minerals

    public void PickUpCoin(GameObject go)
    {
        // The coin stays in Coins and keeps moving during the one-second pick animation; Collect
        // then returns it to the pool and drops it from the list.
        go.GetComponent<CubeBase>().anim.Play("coin_pick");

        StartCoroutine(Collect(CollectType.Coin, go));
    }

    IEnumerator Collect(CollectType type, GameObject go)
    {
        yield return new WaitForSeconds(1);
        switch (type)
        {
            case CollectType.Coin:
                coinPool.ReturnToPool(go);
                Coins.Remove(go.transform);
                break;
        }
    }

    #endregion
}
