using UnityEngine;

[RequireComponent(typeof(SpriteText))]

public class FpsCounter : MonoBehaviour
{
	/// <summary>
	/// Holds the sum of per-frame rates, so the reading is a mean of frame rates, not frames
	/// divided by time.
	/// </summary>
	private float accum = 0.0f; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private SpriteText st;

	public float updateInterval = 0.5f;

	void Awake()
	{
		// Registers with DebugItems so the counter can be toggled along with the other debug
		// objects.
		DebugItems.AddMe(gameObject);
	}

	void Start()
	{
		st = GetComponent<SpriteText>();
		timeleft = updateInterval;
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
		// Scaling by timeScale means the reading drops to 0 while the game is paused at timeScale
		// 0; a paused frame, with a zero deltaTime, adds 0.
		if (Time.deltaTime > 0)
			accum += Time.timeScale / Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if (timeleft <= 0.0)
		{
			float fps = accum / frames;
			// Thresholds: below 10 is red, 10 up to 30 is yellow, and 30 or more is green.
			if (fps < 10)
			{
				st.color = Color.red;
			}
			else if (fps < 30)
			{
				st.color = Color.yellow;
			}
			else
			{
				st.color = Color.green;
			}
			st.Text = System.String.Format("{0:F2} FPS", fps);


			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
