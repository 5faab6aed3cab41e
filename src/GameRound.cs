/*
 * Plain class holding a single integer Complication value.
 */
using UnityEngine;

public class GameRound
{
    public int Complication;
}
