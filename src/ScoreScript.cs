using UnityEngine;
using UnityEngine.UI;

public class ScoreScript : MonoBehaviour
{
    Text scoreText;
	public static int score;

	float displayedScore;
	// Start is called before the first frame update
	void Start()
    {
		scoreText = GetComponent<Text>();
		displayedScore = 0;
		scoreText.text = "" + displayedScore;
    }

    // Update is called once per frame
    void Update()
    {
		// Moves at most one point per second toward score, so the text counts up one by one.
		displayedScore = Mathf.MoveTowards(displayedScore, score, Time.deltaTime);
		scoreText.text = "" + (Mathf.CeilToInt(displayedScore));
    }
}
