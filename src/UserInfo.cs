/*
 * Holds one player's name, id, score, rank and date.
 */
using System;
using UnityEngine;

public class UserInfo
{
    public String UserName;
    public String UserID;
    public long UserScore;
    public int UserRank;
    public DateTime UserDate;
}
