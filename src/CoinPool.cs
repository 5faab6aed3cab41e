/*
 * Recycles coin objects: GetCoin takes the last pooled coin, creating one as a child of the pool
 * when empty, activates it and restarts its idle animation; ReturnToPool parks a coin at a fixed
 * distant position, deactivates it and pushes it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinPool: MonoBehaviour
{
    [SerializeField] GameObject CoinPrefab;

    List<GameObject> coins;
    Vector3 disablePosition = new Vector3(0, -200, -200);

    private void OnEnable()
    {
        // Re-enabling the pool starts a new empty list, so coins pooled earlier are no longer
        // tracked.
        coins = new List<GameObject>();
    }
    private void OnDisable()
    {

    }

    public GameObject GetCoin()
    {
        if (coins.Count == 0)
        {
            coins.Add(Instantiate(CoinPrefab, disablePosition, Quaternion.identity));
            coins[0].transform.parent = transform;
        }
        GameObject coin = coins[coins.Count - 1];
        coin.SetActive(true);
        coin.GetComponent<CubeBase>().anim.Play("coin_idle");
        coins.RemoveAt(coins.Count - 1);
        return coin;
    }
    public void ReturnToPool(GameObject coin)
    {
        coin.transform.position = disablePosition;
        coin.SetActive(false);
        coins.Add(coin);
    }
}
