/*
 * Holds one run's move count, score and whether it completed.
 */
using UnityEngine;

public class TestResult
{
    public int moves;
    public int score;
    public bool completed;
    public TestResult()
    {
    }
}
