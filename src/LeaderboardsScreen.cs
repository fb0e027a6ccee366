/*
 * Caches the leaderboard screen's dialogs, feedback label and spinner in Awake, and shows short
 * feedback messages through an animated label. The nested LeaderboardItem wraps one leaderboard
 * panel: its header button runs a given action and its Animator opens and closes it. Fill loads
 * replay scores into the panel's pre-built entry rows once.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsScreen : MonoBehaviour
{
    [NonSerialized] public static LeaderboardsScreen instance = null;
    public Sprite defaultLeaderboardPicture;

    PopupDialog leaderboardsDialog;
    PopupDialog leaderboardEntryDialog;
    PopupDialog signUpDialog;

    InputField nameInputField;
    string nameInput;
    Button submitNameButton;
    Text feedbackText;
    Animator feedbackTextAnimator;

    Transform leaderboardsRoot;
    public GameObject leaderboardPrefab;
    List<LeaderboardItem> leaderboards;

    Transform spinnerTransform;

    public int leaderboardCount = 1;
    int currentLeaderboard = -1;

    Button connectFacebook;
    public Image connectFacebookImage;
    Text connectFacebookText;

    void Awake()
    {
        instance = this;

        Transform root = transform;

        connectFacebook = root.Find("ConnectFacebook").GetComponent<Button>();
        leaderboardsDialog = root.Find("LeaderboardDialog").GetComponent<PopupDialog>();
        leaderboardEntryDialog = root.Find("LeaderboardEntryDialog").GetComponent<PopupDialog>();
        signUpDialog = root.Find("SignUpDialog").GetComponent<PopupDialog>();
        nameInputField = root.Find("SignUpDialog/Dialog/InputField").GetComponent<InputField>();
        submitNameButton = root.Find("SignUpDialog/Dialog/Submit").GetComponent<Button>();
        submitNameButton.gameObject.SetActive(false);
        feedbackText = root.Find("Feedback/Text").GetComponent<Text>();
        feedbackTextAnimator = feedbackText.GetComponentInParent<Animator>();
        spinnerTransform = root.Find("WorkingSpinner");
    }

    public static void RegisterDeeplinkHandlers()
    {
    }

    public void DisplayFeedbackText(string text)
    {
        // Unity's == reports a destroyed component as null, so this returns quietly when the
        // screen was destroyed but is still referenced.
        if (this == null || gameObject == null)
            return;

        // Messages sent while the screen is inactive are dropped, not queued.
        if (gameObject.activeSelf)
        {
            feedbackText.text = text;
            feedbackTextAnimator.SetTrigger("Reset");
        }
    }

    public class LeaderboardItem
    {
        Transform root;
        LeaderboardEntry[] entries;
        Animator animator;
        bool filled;

        public LeaderboardItem(Transform itemRoot, UnityEngine.Events.UnityAction action)
        {
            root = itemRoot;
            root.Find("Header").GetComponent<Button>().onClick.AddListener(action);
            // Passing true includes inactive rows, so hidden entries are found and can be reused
            // by Fill.
            entries = root.Find("EntriesScrollview/Viewport/Entries").GetComponentsInChildren<LeaderboardEntry>(true);
            animator = root.GetComponent<Animator>();
        }

        public void Open()
        {
            animator.SetTrigger("Open");
        }

        public void Close()
        {
            animator.SetTrigger("Close");
        }

        /// <summary>
        /// Hide and Show toggle the parent of the item's root, not the root itself.
        /// </summary>
        public void Hide()
        {
            root.parent.gameObject.SetActive(false);
        }

        public void Show()
        {
            root.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs once per item; later calls return at once. Example: 10 rows and 4 scores set up
        /// rows 0 to 3 and hide rows 4 to 9. An empty array hides every row, but the panel still
        /// opens.
        /// </summary>
        public void Fill(ReplayMetaData[] scores)
        {
            if (filled)
            {
                return;
            }

            for (int i = 0; i < entries.Length; i++)
            {
                if (i >= scores.Length)
                {
                    entries[i].gameObject.SetActive(false);
                }
                else
                {
                    entries[i].Setup(scores[i]);
                }
            }

            filled = true;
            Open();
        }
    }
}
