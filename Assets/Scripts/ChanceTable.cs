/*
 * Weighted random picker: addItem appends an id with a positive integer weight and keeps total as
 * the sum of all weights. GetRandomItem draws a number below total, and GetItem walks the running
 * sum of weights to find the id that number falls into.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChanceTable<T>
{

    public ChanceValue<T>[] table;
    /// <summary>
    /// Updated only by addItem and clearTable; editing table directly leaves it stale.
    /// </summary>
    public int total = 0;

    public ChanceTable()
    {
        table = new ChanceValue<T>[0];
    }

    public void addItem(T id, int chance)
    {

        // Weights of zero or below are dropped, so every stored weight is positive.
        if (chance <= 0) return;
        List<ChanceValue<T>> template = new List<ChanceValue<T>>();

        for (int i = 0; i < table.Length; i++)
        {
            template.Add(table[i]);
        }

        template.Add(new ChanceValue<T>(id, chance));
        table = template.ToArray();
        total = 0;
        foreach (ChanceValue<T> chance_val in table)
        {
            total += chance_val.chance;
        }
    }

    /// <summary>
    /// With weights A 3 and B 5, no 0 to 2 gives A and 3 to 7 gives B; a negative no gives the
    /// first item, and no at or above total, or an empty table, gives default(T).
    /// </summary>
    public T GetItem(int no)
    {
        int sum = 0;
        foreach (ChanceValue<T> chance_val in table)
        {
            sum += chance_val.chance;
            if (no < sum)
            {
                return chance_val.id;
            }
        }
        return default(T);
    }

    public T GetRandomItem()
    {
        // The integer Range excludes its upper bound, so no runs from 0 to total - 1; with total 0
        // it returns 0 and GetItem returns default(T).
        int no = UnityEngine.Random.Range(0, total);
        return GetItem(no);
    }

    public void clearTable()
    {
        total = 0;
        table = new ChanceValue<T>[0];
    }
}

public class ChanceValue<T>
{

    public int chance;
    public T id;

    public ChanceValue(T id, int chance)
    {
        this.chance = chance;
        this.id = id;
    }
}
