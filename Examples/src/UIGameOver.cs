/*
 * Game-over screen. On GameController.onGameEnd it shows the run's stats, adds banked coins to the
 * saved "Coins" total and enters the score into a local top list. When a GameJolt user is signed
 * in, it also enters the score in a cached online list, highlights that row and lets Tab switch
 * between the two boards. Both lists are loaded in Start and sized to the number of rows under
 * tableHolder. The highlighted row comes from whichever list was shown last.
 */
using UnityEngine;
using UnityEngine.UI;

using GameJolt.API;
using GameJolt.API.Core;
using GameJolt.API.Objects;

public class UIGameOver : MonoBehaviour 
{
	[SerializeField] Text bankedCoins, firesExtinguished;
	[SerializeField] Transform tableHolder;
	/// <summary>
	/// Parallel arrays: names[i] and scores[i] make up row i. The gamejolt pair follows the same
	/// rule.
	/// </summary>
	string[] names;
	int[] scores;
	string[] gamejoltNames;
	int[] gamejoltScores;
	/// <summary>
	/// Set by Show, so Tab does nothing before the game ends.
	/// </summary>
	bool isActive;
	/// <summary>
	/// False means the online board is on screen, which is what Show displays for a signed-in user.
	/// </summary>
	bool isLocal;
	/// <summary>
	/// Receives "GameJolt" or "Local" whenever Tab switches boards.
	/// </summary>
	public static System.Action<string> onScoreboardSwitch;

	void Start()
	{
		GameController.onGameEnd += Show;
		LoadLocal();
		LoadGameJolt();
	}

	void OnDestroy()
	{
		GameController.onGameEnd -= Show;
	}

	void Update()
	{
		if(!isActive)
			return;

		if(Input.GetKeyDown(KeyCode.Tab))
		{
			if(MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null)
			{
				if(isLocal)
				{
					PopulateGameJolt();
					if(onScoreboardSwitch != null)
						onScoreboardSwitch("GameJolt");
				}
				else
				{
					PopulateLocal();
					if(onScoreboardSwitch != null)
						onScoreboardSwitch("Local");
				}

				isLocal = !isLocal;
			}
		}
	}

	void Show()
	{
		firesExtinguished.text = FireController.extinguishCount.ToString();
		bankedCoins.text = GameController.bankedCoins.ToString();

		// Add coins to savefile
		int currentCoins = PlayerPrefs.GetInt("Coins", 0);
		// The new total is stored only after the table has been updated below.
		currentCoins += GameController.bankedCoins;
		
		// The local entry is always named "Player".
		PopulateTable("Player", GameController.bankedCoins);

		transform.GetChild(0).gameObject.SetActive(true);
		PlayerPrefs.SetInt("Coins", currentCoins);
		isActive = true;
	}

	void LoadGameJolt()
	{
		// Empty rows until a fetch fills them, so a game that ends first, or after a late sign-in,
		// still has an online table.
		ProcessGameJoltData(new Score[0]);
		if(MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser == null)
			return;

		// Asks for as many scores as there are rows. The reply replaces the empty rows set above.
		Scores.Get(ProcessGameJoltData, 0, tableHolder.childCount, false);
	}

	void ProcessGameJoltData(Score[] scores)
	{
		gamejoltNames = new string[tableHolder.childCount];
		gamejoltScores = new int[gamejoltNames.Length];

		for(int i = 0; i < gamejoltScores.Length; i++)
		{
			if(i < scores.Length)
			{
				gamejoltNames[i] = scores[i].PlayerName;
				gamejoltScores[i] = scores[i].Value;
			}
			else
			{
				// Rows past the fetched scores are padded with "Empty" and 0.
				gamejoltNames[i] = "Empty";
				gamejoltScores[i] = 0;
			}
		}
	}

	void LoadLocal()
	{
		bool saveRequired = false;

		// A missing key is filled with defaults and saved at once, so later loads find both keys.
		if(!PlayerPrefs.HasKey("Names"))
		{
			names = new string[tableHolder.childCount];

			for(int i = 0; i < names.Length; i++)
			{
				names[i] = "Empty";
			}

			saveRequired = true;
		}
		else
		{
			names = PlayerPrefsX.GetStringArray("Names");
		}

		if(!PlayerPrefs.HasKey("Scores"))
		{
			scores = new int[tableHolder.childCount];

			saveRequired = true;
		}
		else
		{
			scores = PlayerPrefsX.GetIntArray("Scores");
		}

		if(saveRequired)
		{
			SaveLocal();
		}
	}

	void SaveLocal()
	{
		PlayerPrefsX.SetStringArray("Names", names);
		PlayerPrefsX.SetIntArray("Scores", scores);
		PlayerPrefs.Save();
	}

	void PopulateTable(string name, int score)
	{
		int pos = SaveScore(name, score);

		if(MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null)
		{
			pos = SaveGameJolt(score);
			PopulateGameJolt(pos);
		}
		else
		{
			PopulateLocal(pos);
		}
	}

	/// <summary>
	/// Inserts into the descending local list and returns its row, or -1 when it beats no entry.
	/// Ties go above older entries. For [50,30,10], a score of 30 lands at row 1, giving
	/// [50,30,30], and the 10 falls off. Saves only when it inserts.
	/// </summary>
	int SaveScore(string name, int score)
	{
		for(int i = 0; i < scores.Length; i++)
		{
			if(score >= scores[i])
			{
				int shiftedScore = score;
				string shiftedName = name;

				// Carries each displaced entry down one row. The last row's old entry is dropped.
				for(int j = i; j < scores.Length; j++)
				{
					int displacedScore = scores[j];
					string displacedName = names[j];

					scores[j] = shiftedScore;
					names[j] = shiftedName;

					shiftedScore = displacedScore;
					shiftedName = displacedName;
				}

				SaveLocal();
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Submits the score online, then updates the cached rows to match. If the user's own row comes
	/// first, only a higher score replaces it, in place. Otherwise it inserts like SaveScore.
	/// </summary>
	int SaveGameJolt(int score)
	{
		Scores.Add(score, score.ToString());

		for(int i = 0; i < gamejoltScores.Length; i++)
		{
			if(gamejoltNames[i] == MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser.Name)
			{
				// For rows [other 80, user 40] and a score of 60, row 1 becomes 60 and stays at
				// row 1.
				if(score > gamejoltScores[i])
				{
					gamejoltScores[i] = score;
				}

				return i;
			}
			else if(score >= gamejoltScores[i])
			{
				int shiftedScore = score;
				string shiftedName = MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser.Name;

				for(int j = i; j < gamejoltScores.Length; j++)
				{
					int displacedScore = gamejoltScores[j];
					string displacedName = gamejoltNames[j];

					gamejoltScores[j] = shiftedScore;
					gamejoltNames[j] = shiftedName;

					shiftedScore = displacedScore;
					shiftedName = displacedName;
				}

				return i;
			}
		}

		return -1;
	}

	void PopulateLocal()
	{
		PopulateLocal(-1);
	}

	/// <summary>
	/// With -1 no row is highlighted.
	/// </summary>
	void PopulateLocal(int highlight)
	{
		PopulateTable(ref names, ref scores, highlight);
	}

	void PopulateGameJolt()
	{
		PopulateGameJolt(-1);
	}

	void PopulateGameJolt(int highlight)
	{
		PopulateTable(ref gamejoltNames, ref gamejoltScores, highlight);
	}

	/// <summary>
	/// Fills each table row from the arrays. The first child Text is only recoloured, the second
	/// takes the name and the third the score.
	/// </summary>
	void PopulateTable(ref string[] nameData, ref int[] scoreData, int highlight)
	{
		// NameData and ScoreData must be the same length;
		for(int i = 0; i < tableHolder.childCount; i++)
		{
			Transform row = tableHolder.GetChild(i);

			// The highlighted row's three Texts turn red.
			if(i == highlight) // Make the correct color
			{
				Text nameText = row.GetChild(1).GetComponent<Text>();
				Text scoreText = row.GetChild(2).GetComponent<Text>();

				nameText.text = nameData[i];
				scoreText.text = scoreData[i].ToString();

				Color on = Color.red;

				row.GetChild(0).GetComponent<Text>().color = on;
				nameText.color = on;
				scoreText.color = on;
			}
			else
			{
				row.GetChild(1).GetComponent<Text>().text = nameData[i];
				row.GetChild(2).GetComponent<Text>().text = scoreData[i].ToString();
			}
		}
	}
}
