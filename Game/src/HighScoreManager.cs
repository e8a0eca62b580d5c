/*
 * Keeps the five best scores, each stamped with the time it was recorded, in PlayerPrefs as a
 * MiniJson-encoded array of score/date tables. The singleton is created on first access, and its
 * Awake loads the saved list at once. TestNewHighScore inserts every positive score, re-sorts
 * best-first, trims to five and saves. InitHighScoreScreen writes the list into two newline-joined
 * text columns. Loading does not sort, so it relies on the saved order already being the sorted
 * order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Sort order is best first: the higher score comes earlier, and on equal scores the older date
/// comes earlier.
/// </summary>
class HighScoreData : System.IComparable {
    int score;
    System.DateTime date;

    public HighScoreData(int score) {
        this.score = score;
        this.date = System.DateTime.Now;
    }

    public HighScoreData(Hashtable hashtable) {
        // The cast expects the decoded number to be a double; any other type throws, which
        // LoadHighScores catches, skipping that entry.
        score = (int)(double)hashtable["score"];

        string dateString = (string)hashtable["date"];
        // Invariant culture matches the format AsHashTable writes; an unparsable date falls back
        // to now instead of dropping the score.
        if(!System.DateTime.TryParse(dateString, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)) {
            Debug.LogWarning("Could not parse date string " + dateString);
            date = System.DateTime.Now;
        }
	}

    public string ScoreString {
        get {
            return Localization.Number(score);
        }
    }

    public string DateString {
        get {
            return date.ToString("g");
        }
    }

    public int CompareTo(object otherObject) {
        HighScoreData other = otherObject as HighScoreData;
        if(other == null) {
            throw new System.ArgumentException("other is not a HighScoreData");
        }

        // Negated so higher scores sort first. Example: 500 against 300 gives -(1) = -1, placing
        // 500 ahead.
        int compareScore = -score.CompareTo(other.score);
        if(compareScore == 0) {
            compareScore = date.CompareTo(other.date);
        }
        return compareScore;
    }

    public Hashtable AsHashTable() {
        Hashtable hashTable = new Hashtable();
        hashTable.Add("score", score);
        hashTable.Add("date", date.ToString(CultureInfo.InvariantCulture));
        return hashTable;
    }
	
}

public class HighScoreManager : MonoBehaviour {
    const int NUM_ENTRIES = 5;
    const string PREFS_KEY = "HighScores";

    static HighScoreManager instance;

    List<HighScoreData> highScores;

    public static HighScoreManager Instance {
        get {
            // AddComponent runs Awake immediately, so the returned manager has already loaded its
            // scores.
            if(instance == null) {
                GameObject go = new GameObject("High Score Manager");
                instance = go.AddComponent(typeof(HighScoreManager)) as HighScoreManager;
            }
            return instance;
        }
    }

    void Awake() {
        LoadHighScores();
    }

    /// <summary>
    /// Returns true only if the score earns a place. With five entries it must sort strictly before
    /// the current last one; an equal score fails because its newer date sorts after the older
    /// entry. The score is added either way, and a non-qualifying one is trimmed back out before
    /// saving.
    /// </summary>
    public bool TestNewHighScore(int score) {
        // impossibly low
        if(score <= 0) {
            return false;
        }

        bool testedNewScoreExists = false;
        HighScoreData testedNewScore = new HighScoreData(score);

        if(highScores.Count >= NUM_ENTRIES) {
            HighScoreData lowestScore = highScores[highScores.Count - 1];
            if(testedNewScore.CompareTo(lowestScore) < 0) {
                testedNewScoreExists = true;
            }
        }
        else {
            testedNewScoreExists = true;
        }

        highScores.Add(testedNewScore);
        highScores.Sort();

        TrimHighScoresList();
        SaveHighScores();

        return testedNewScoreExists;
    }

    public void InitHighScoreScreen(HighScoreScreen screen) {
        // With an empty table both columns are overwritten, so stale rows from a previous call
        // never remain.
        if(highScores.Count == 0) {
            screen.highScoreValueSpriteText.text = Localization.String("NO_HIGH_SCORES");
            screen.highScoreDateSpriteText.text = string.Empty;
            return;
        }

        HighScoreData data = highScores[0];

        screen.highScoreValueSpriteText.text = data.ScoreString;
        screen.highScoreDateSpriteText.text = data.DateString;

        for(int i = 1; i < highScores.Count; i++) {
            data = highScores[i];

            screen.highScoreValueSpriteText.text += "\n" + data.ScoreString;
            screen.highScoreDateSpriteText.text += "\n" + data.DateString;
        }
    }

    void TrimHighScoresList() {
        if(highScores.Count > NUM_ENTRIES) {
            // GetRange keeps the first five, so the list must already be sorted for the lowest
            // entries to be the ones dropped.
            highScores = highScores.GetRange(0, NUM_ENTRIES);
        }
    }

    void SaveHighScores() {
        ArrayList highScoreArrayList = new ArrayList();

        for(int i = 0; i < NUM_ENTRIES && i < highScores.Count; i++) {
            HighScoreData highScore = highScores[i];
            highScoreArrayList.Add(highScore.AsHashTable());
        }

        string encodedString = MiniJson.Encode(highScoreArrayList);

        PlayerPrefs.SetString(PREFS_KEY, encodedString);
        PlayerPrefs.Save();
    }

    void LoadHighScores() {
        highScores = new List<HighScoreData>();
        string encodedString = PlayerPrefs.GetString(PREFS_KEY);
        ArrayList highScoreArrayList = MiniJson.Decode(encodedString) as ArrayList;

        // A missing key or undecodable text yields no array, leaving an empty table.
        if(highScoreArrayList == null) {
            return;
        }

        foreach(object obj in highScoreArrayList) {
            Hashtable highScoreHashtable = obj as Hashtable;
            if(highScoreHashtable == null) {
                Debug.LogWarning("highScoreHashtable is null, base type is " + obj, this);
                continue;
            }
            try {
                HighScoreData highScoreData = new HighScoreData(highScoreHashtable);
                highScores.Add(highScoreData);
            }
            catch(System.Exception e) {
                Debug.LogWarning("Error parsing high score data object: " + e);
            }
        }

        TrimHighScoresList();
    }
}
