/// <summary>
/// Plain record of one high score entry: its score, a name and a float date.
/// </summary>
public class HighScore
{
	public int score;
	public string name;
	public float date;
} 
