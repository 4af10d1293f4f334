/*
 * Counts expected tasks against finished ones so a caller can poll IsCompleted; with no tasks set,
 * it reports complete at once.
 */
using UnityEngine;

public class RoutineWaiter
{
    public delegate void TaskCompleteDelegate();
    private int m_TaskCount = 0;
    private int m_TaskFinished = 0;
    public string name;
    public RoutineWaiter(string _name)
    {
        name = _name;
    }

    /// <summary>
    /// Replaces the expected count but keeps the finished count.
    /// </summary>
    public void SetNumberTaskToWait(int number)
    {
        m_TaskCount = number;
    }

    public bool IsCompleted()
    {
        return m_TaskFinished >= m_TaskCount;
    }
    public void AddTask()
    {
        m_TaskCount++;
    }

    public void OnTaskComplete()
    {
        m_TaskFinished++;
    }
    public void Reset()
    {
        m_TaskCount = 0;
        m_TaskFinished = 0;
    }
}
