/*
 * Fills one leaderboard row with a replay's name, rank and distance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour
{
    [NonSerialized] public Text nameText;
    [NonSerialized] public Text rankText;
    [NonSerialized] public Text distanceText;
    [NonSerialized] public Button button;

    ReplayMetaData replay;
    
    void Start()
    {
        AssignFields();

        button.onClick.AddListener(() =>
        {
        });
    }

    public void Setup(ReplayMetaData metadata)
    {
        replay = metadata;
        enabled = true;

        AssignFields();
        nameText.text = replay.GetName();
        distanceText.text = replay.GetDistance();
        rankText.text = replay.GetRank();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Looks the child widgets up by name. Setup calls it too, because Setup can run before Start,
    /// which Unity only calls once the object is active and enabled.
    /// </summary>
    void AssignFields()
    {
        Transform t = transform;
        button = t.Find("SocialButton").GetComponent<Button>();
        nameText = t.Find("Name").GetComponent<Text>();
        rankText = t.Find("Rank").GetComponent<Text>();
        distanceText = t.Find("Distance").GetComponent<Text>();
    }
}
