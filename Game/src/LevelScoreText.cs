/*
 * Shows a two-number score readout whose layout depends on the game mode. It slides in from above
 * on init and slides out again on MoveOut. Every setter rebuilds the text, and a change to
 * PrimaryNumber also plays a short scale pop.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LevelScoreText : MonoBehaviour {
    GameMode currentDisplayMode;

    Text text;
    int secondaryNumber;
    int primaryNumber;

    public float scalePercentage = 1.2f;
    public float scaleTime = 0.5f;
    public iTween.EasingType easingType = iTween.EasingType.easeOutQuad;

    Vector3 idleScale = new Vector3(0.01f, 0.01f, 1.0f);

    Text Text {
        get {
            if(text == null) {
                text = GetComponent(typeof(Text)) as Text;
            }
            return text;
        }
    }

    /// <summary>
    /// Challenge and unknown modes show primary / secondary. ScoreAttack uses localized score and
    /// checkpoint labels on two lines. Blast shows primary above secondary, followed by the
    /// localized X string.
    /// </summary>
    string DisplayString {
        get {
            switch(currentDisplayMode) {
            case GameMode.Challenge:
                return Localization.Number(primaryNumber) + " / " + Localization.Number(secondaryNumber);
            case GameMode.ScoreAttack:
                return Localization.String("SCORE_LABEL", Localization.Number(primaryNumber)) + "\n" + Localization.String("CHECKPOINT_LABEL", Localization.Number(secondaryNumber));
            case GameMode.Blast: 
                return Localization.Number(primaryNumber) + "\n" + Localization.Number(secondaryNumber) + Localization.String("X");
            default:
                return Localization.Number(primaryNumber) + " / " + Localization.Number(secondaryNumber);
            }
        }
    }

    public int SecondaryNumber {
        get {
            return secondaryNumber;
        }
        set {
            secondaryNumber = value;
            Text.text = DisplayString;
        }
    }

    public int PrimaryNumber {
        get {
            return primaryNumber;
        }
        set {
            // Pops only on an actual change, so re-setting the same value refreshes the text
            // silently.
            if(primaryNumber != value) {
                PopText();
            }
            primaryNumber = value;
            Text.text = DisplayString;
        }
    }

    void Start() {
        // Until this runs, idleScale holds the field's initial tiny value, which any earlier pop
        // would use.
        idleScale = transform.localScale;
    }

    public void InitChallengeModeWithTarget(int numRequiredToWin) {
        // The mode is set first because every setter rebuilds DisplayString from it; Challenge
        // leaves PrimaryNumber as it was.
        currentDisplayMode = GameMode.Challenge;
        SecondaryNumber = numRequiredToWin;
        MoveIn(1.0f);
    }

    public void InitScoreAttackModeWithStartScoreAndCheckpoint(int startScore, int checkpointScore) {
        currentDisplayMode = GameMode.ScoreAttack;
        PrimaryNumber = startScore;
        SecondaryNumber = checkpointScore;
        MoveIn(1.0f);
    }

    public void InitBlastMode() {
        currentDisplayMode = GameMode.Blast;
        PrimaryNumber = 0;
        SecondaryNumber = 1;
        MoveIn(1.0f);
    }

    void MoveIn(float? delay) {
        // Starts 1.133333 units above its authored spot and tweens back down over one second after
        // the delay.
        Vector3 offscreenPosition = transform.localPosition + Vector3.up * 1.133333f;
        Vector3 onscreenPosition = transform.localPosition;
        transform.localPosition = offscreenPosition;
        iTween.moveTo(gameObject, 1.0f, delay, onscreenPosition);
    }

    public void MoveOut() {
        iTween.moveBy(gameObject, 1.0f, null, Vector3.up * 1.133333f);
        // The destroy delay matches the one-second move.
        Destroy(gameObject, 1.0f);
    }

    void PopText() {
        Text.text = DisplayString;
        iTween.stopType(gameObject, iTween.FunctionType.scale);
            
        // Jumps to idleScale times scalePercentage (1.2 by default), then eases back over
        // scaleTime; stopping first keeps two scale tweens from running on the object together.
        transform.localScale =  idleScale * scalePercentage;
        iTween.scaleTo(gameObject, scaleTime, null, idleScale, easingType);
    }
}
