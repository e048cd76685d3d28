/*
 * Fills the rating box's title, message and button labels with localized text, then initializes
 * it. It also subscribes to state changes and removes that handler when disabled.
 */
using UnityEngine;

public class RateGame : MonoBehaviour
{

    private PaperPlaneTools.RateBoxPrefabScript rateBox;

    // Use this for initialization
    void Start()
    {
        rateBox = GetComponent<PaperPlaneTools.RateBoxPrefabScript>();
        // The labels are set before Init is called.
        rateBox.message = Language.GetText(15);
        rateBox.title = Language.GetText(19);
        rateBox.rateButton = Language.GetText(16);
        rateBox.postponeButton = Language.GetText(20);
        rateBox.rejectButton = Language.GetText(21);

        Game.OnChangeState += OnChangeState;
        rateBox.Init();


    }

    void OnChangeState(Game.GameState newGameState)
    {

    }
    
    private void OnDisable()
    {
        Game.OnChangeState -= OnChangeState;
    }
}
