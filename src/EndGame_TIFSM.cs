/*
 * Drives a player's end-of-game screen with a three-state machine. Setup hides the end-screen HUD
 * layer and moves straight on to WaitForEndGame. That state waits for an "EndGame" message, which
 * shows the screen, or a "ResetGame" message, which goes back to Setup. ShowEndScreen fills the
 * name, points and time columns from the PlayerController found through this object's
 * PlayerIndexer, then enables the layer, and leaving that state hides the layer again.
 * PlayerController.EndGame and ResetGame send these messages to each TIFSM on their own object.
 */
using System;
using UnityEngine;
using InControl;

public class EndGame_TIFSM : TIFSM
{
    public HUDLayers            m_HudLayers;
    public GameObject           m_EndScreen;
    public TextMeshDropshadow   m_Text;

    public TextMeshDropshadow   m_NameColumnText;
    public TextMeshDropshadow   m_PointsColumnText;
    public TextMeshDropshadow   m_TimeColumnText;

    protected override void InitStateMachine()
    {
        m_StateEnumerationType = typeof(StateNames);

        //=====================================================
        // All available states...
        m_States = new TIState[(int)StateNames.NUM_STATES];
        // States are stored at the index of their enum value, so the array slots must match
        // StateNames.
        m_States[(int)StateNames.Setup]                     = new Setup_State();
        m_States[(int)StateNames.WaitForEndGame]        = new WaitForEndGame_State();
        m_States[(int)StateNames.ShowEndScreen]  = new ShowEndScreen_State();
        //=====================================================

        foreach (var e in m_States)
        {
            // Every state gets its owner before the first transition, because Setup's Enter
            // already reads the owner cast made in Init and the message handlers must be
            // registered before any message arrives.
            e.Init(this);
        }

        // Set state to start unitialized
        TransitionTo((int)StateNames.Setup);
    }

    //=====================================================================================
    //StateMachine Begin...

    private enum StateNames
    {
        /// <summary>
        /// With INVALID at -1, Setup is 0 and NUM_STATES equals the count of real states, 3, which
        /// sizes m_States.
        /// </summary>
        INVALID = -1,

        //Define States here
        Setup,
        WaitForEndGame,
        ShowEndScreen,

        NUM_STATES
    }
    //=====================================================================================

    [Serializable]
    public class Setup_State : TIState
    {
        EndGame_TIFSM m_DerivedOwner;

        public override void Init(TIFSM owner)
        {
            base.Init(owner);
            // Cast once here so Enter can reach the HUD and end-screen fields of the derived
            // owner.
            m_DerivedOwner = owner as EndGame_TIFSM;
        }

        public override void Enter()
        {
            // Either reference may be unset in the inspector; the layer is looked up by the
            // end-screen object's name.
            if (m_DerivedOwner.m_HudLayers != null && m_DerivedOwner.m_EndScreen != null)
            {
                m_DerivedOwner.m_HudLayers.DisableLayer(m_DerivedOwner.m_EndScreen.name);
            }
            // Setup does no waiting: after hiding the screen it hands over to WaitForEndGame
            // within the same Enter.
            TransitionTo((int)StateNames.WaitForEndGame);
        }
    }

    [Serializable]
    public class WaitForEndGame_State : TIState
    {
        public override void Init(TIFSM owner)
        {
            base.Init(owner);
            // ResetGame goes back to Setup and EndGame opens the end screen.
            RegisterMessageHandler("ResetGame", ResetHandler);
            RegisterMessageHandler("EndGame", EvEndGameHandler);
        }

        void ResetHandler()
        {
            TransitionTo((int)StateNames.Setup);
        }

        void EvEndGameHandler()
        {
            TransitionTo((int)StateNames.ShowEndScreen);
        }
    }

    [Serializable]
    public class ShowEndScreen_State : TIState
    {
        EndGame_TIFSM m_DerivedOwner;

        public override void Init(TIFSM owner)
        {
            base.Init(owner);
            m_DerivedOwner = owner as EndGame_TIFSM;

            RegisterMessageHandler("ResetGame", ResetHandler);
        }

        public override void Enter()
        {
            string tag = "";
            // Any owner not tagged Player1 is labelled Player2.
            if (this.m_Owner.tag == "Player1") { tag = "Player1"; }
            else { tag = "Player2"; }

            // Null when the owner has no PlayerIndexer or no controller is registered under its
            // index; all three columns are then set to empty strings.
            PlayerController pc = PlayerController.Fetch(m_DerivedOwner.gameObject);

            string nameText = "";
            string scoreText = "";
            string timeText = "";

            if (pc != null)
            {
                // Each column gets one line ending in a newline so the rows line up across the
                // three text objects; the name is wrapped in a colour tag built from the player's
                // colour.
                nameText += "<color=#" + ColorToHex(pc.m_PlayerColor) + ">" + tag + "</color>\n";
                scoreText += pc.m_Coins.ToString() + "\n";
                timeText += FloatToMMSS(pc.m_Time) + "\n";
            }

            m_DerivedOwner.m_NameColumnText.text = nameText;
            m_DerivedOwner.m_PointsColumnText.text = scoreText;
            m_DerivedOwner.m_TimeColumnText.text = timeText;

            if (m_DerivedOwner.m_HudLayers != null && m_DerivedOwner.m_EndScreen != null)
            {
                m_DerivedOwner.m_HudLayers.EnableLayer(m_DerivedOwner.m_EndScreen.name);
            }
        }

        string FloatToMMSS(float time)
        {
            TimeSpan t = TimeSpan.FromSeconds(time);
            // Minutes, seconds and milliseconds are written with 2, 2 and 4 digits: 75.5 s gives
            // 01:15:0500.
            return t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2") + ":" + t.Milliseconds.ToString("D4");
        }

        string ColorToHex(Color c)
        {
            // Each channel is scaled to 0–255, floored and written as two lowercase hex digits in
            // RGBA order: (1, 0.5, 0, 1) gives ff7f00ff.
            return Mathf.FloorToInt(c.r * 255).ToString("x2") + Mathf.FloorToInt(c.g * 255).ToString("x2") + Mathf.FloorToInt(c.b * 255).ToString("x2") + Mathf.FloorToInt(c.a * 255).ToString("x2");
        }
        
        public override void Exit()
        {
            // Hides the screen on any exit from this state, including the ResetGame transition
            // back to Setup.
            if (m_DerivedOwner.m_HudLayers != null && m_DerivedOwner.m_EndScreen != null)
            {
                m_DerivedOwner.m_HudLayers.DisableLayer(m_DerivedOwner.m_EndScreen.name);
            }
        }

        void ResetHandler()
        {
            TransitionTo((int)StateNames.Setup);
        }
    }
}
