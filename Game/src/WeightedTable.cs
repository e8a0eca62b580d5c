/*
 * Picks entries by weight: each entry's chance adds to a running total, and a roll from 1 to that
 * total is matched against cumulative sums. Entries must go through Add so that the total stays in
 * step with the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeightedTableEntry
{
    public int chance;
}

[Serializable]
public class WeightedTable<T> where T : WeightedTableEntry
{
    public int _sumOfAllChances;
    public List<T> _entries = new List<T>();
    public string _id;

    public void Clear()
    {
        _entries.Clear();
        _sumOfAllChances = 0;
    }

    public void Add(int chance, T entry)
    {
        entry.chance = chance;
        _entries.Add(entry);
        _sumOfAllChances += chance;
    }

    public T Select(int num)
    {
        int i;
        int sum;
        for (i = 0, sum = 0; i < _entries.Count; i++)
        {
            sum += _entries[i].chance;
            // Example: with chances 3, 5 and 2, num 4 gives running sums 3 and then 8, so the
            // second entry is chosen.
            if (sum >= num) break;
        }
        return _entries[i];
    }

    public T SelectRandom()
    {
        // Range excludes its maximum, so the roll runs from 1 to _sumOfAllChances.
        int roll = UnityEngine.Random.Range(0, _sumOfAllChances) + 1;
        return Select(roll);
    }

    public T SelectRandom(WeightedTable<T> extraTable)
    {
        int sumOfBothTables = _sumOfAllChances + extraTable._sumOfAllChances;
        int roll = UnityEngine.Random.Range(0, sumOfBothTables) + 1;

        // A roll above this table's total falls into the extra table, rebased so that it starts at
        // 1 there.
        if (roll > _sumOfAllChances)
            return extraTable.Select(roll - _sumOfAllChances);
        
        return Select(roll);
    }

    public int ComputeAdditionalChance(float additionalChancePercent)
    {
        // Solves x / (sum + x) = percent. Example: sum 90 and percent 0.1 give -90 / -0.9 - 90 =
        // 10, and 10 of 100 is 10%.
        int additionalChance = (int) (-_sumOfAllChances / (additionalChancePercent - 1) - _sumOfAllChances);
        return additionalChance;
    }
}
