/*
 * Scrolls the level toward the player. While a round runs, it moves every active piece back along
 * z each frame and returns pieces past z = -3 to the ElementPool. When the newest piece comes
 * closer than spownDistance, it takes an Earth piece from the pool and places it relative to that
 * piece using PlanetRules. It sometimes adds a coin above, and, when the rule asks, a second Earth
 * piece just after. GameController's StartAction and FailAction start and end rounds, and a
 * coroutine raises GameController.Complication over time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlanetBase : MonoBehaviour
{
    /// <summary>
    /// Newest Earth piece; new pieces are placed relative to it, and the spawn check tests its z.
    /// </summary>
    private Transform LastSpowned;
    private List<ElementBase> Elements;

    public bool isStarted;

    private float spownDistance = 50;

    /// <summary>
    /// Units per fixed step, scaled by deltaTime / fixedDeltaTime; 300 with a fixed step of 0.02
    /// gives 15000 units per second at any frame rate.
    /// </summary>
    public float speed = 300;

    void OnEnable()
    {
        Elements = new List<ElementBase>();
        GameController.FailAction += EndRound;
        GameController.StartAction += StartRound;
    }

    void OnDisable()
    {
        GameController.FailAction -= EndRound;
        GameController.StartAction -= StartRound;
    }

    void Update()
    {
        if (!isStarted)
            return;

        // At most one spawn batch per frame: a main Earth piece, an optional coin and an optional
        // follow-up piece.
        if (LastSpowned.position.z < spownDistance)
        {
            //Добавление новых элементов
            bool addNextDynamicaly = false;
            ElementBase el = ElementPool.Instance.GetElement(ElementType.Earth);
            el.gameObject.SetActive(true);
            // The flag starts false on every spawn and is set by PlanetRules for the rise and drop
            // mechanics.
            el.transform.position = LastSpowned.position + PlanetRules.GetNewPosition(el.Type, GameController.Instance.Complication, ref addNextDynamicaly);
            LastSpowned = el.transform;
            Elements.Add(el);

            // The integer overload returns 0–3, so a coin appears about one time in four.
            if (Random.Range(0, 4) == 0)
            {
                ElementBase coin = ElementPool.Instance.GetElement(ElementType.Coin);
                coin.gameObject.SetActive(true);
                // The coin sits 0.75 above and 0.5 ahead of its piece; it never becomes
                // LastSpowned, so it doesn't affect spacing.
                coin.transform.position = el.transform.position + Vector3.up * 0.75f + Vector3.forward * 0.5f;
                Elements.Add(coin);
            }

            if (addNextDynamicaly)
            {
                ElementBase Next = ElementPool.Instance.GetElement(ElementType.Earth);
                Next.gameObject.SetActive(true);
                // One unit ahead of the raised or lowered piece, which shares the previous piece's
                // z.
                Next.transform.position = LastSpowned.position + Vector3.forward;
                LastSpowned = Next.transform;
                Elements.Add(Next);
            }
        }

        for (int i = 0; i < Elements.Count; i++)
        {
            Elements[i].transform.position += Vector3.forward * -1 * speed * Time.deltaTime / Time.fixedDeltaTime;
            // After removing, i-- rechecks the slot the next element shifted into.
            if (Elements[i].transform.position.z < -3)
            {
                ElementPool.Instance.ReturnElement(Elements[i]);
                Elements.RemoveAt(i);
                i--;
            }
        }
    }

    private ElementType SelectElementType()
    {
        return ElementType.Earth;
    }

    private void StartRound()
    {
        // Clears any Complicate coroutine left from an earlier round.
        StopAllCoroutines();

        // Five starting pieces in a line at z 0 to 4; the last one becomes LastSpowned.
        AddElement(Vector3.zero);
        AddElement(Vector3.forward * 1);
        AddElement(Vector3.forward * 2);
        AddElement(Vector3.forward * 3);
        AddElement(Vector3.forward * 4);

        isStarted = true;

        StartCoroutine(Complicate());
    }

    private void AddElement(Vector3 pos)
    {
        ElementBase el = ElementPool.Instance.GetElement(SelectElementType());
        el.gameObject.SetActive(true);
        el.transform.position = pos;
        Elements.Add(el);
        LastSpowned = el.transform;
    }

    private void EndRound()
    {
        isStarted = false;

        for (int i = 0; i < Elements.Count; i++)
        {
            ElementPool.Instance.ReturnElement(Elements[i]);
        }
        Elements.Clear();
        StopAllCoroutines();
    }

    private IEnumerator Complicate()
    {
        // Complication is 0 for 2 s, then 1, then rises by one every 20 s: 2 at 22 s, 3 at 42 s.
        GameController.Instance.Complication = 0;
        yield return new WaitForSeconds(2);
        GameController.Instance.Complication++;

        while (true)
        {
            yield return new WaitForSeconds(20);
            GameController.Instance.Complication++;
        }
    }
}
