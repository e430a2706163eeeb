/*
 * Plain data pairs: a pawn with a relation value, and a faction with a reputation score.
 */
using UnityEngine;

public class Relation
{
    public Pawn pawn;
    public float val;
}

public class Reputation
{
    public Faction faction;
    public float score;
}
