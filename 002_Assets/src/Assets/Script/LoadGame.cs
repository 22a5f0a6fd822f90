using UnityEngine;

public class LoadGame : MonoBehaviour {

    public UILabel loadingLabel;

    private AsyncOperation async;

    private int n;

    private float passTime = 0;

	// Use this for initialization
	void Start () {
        // Loads the scene at build index 1 in the background.
        async = Application.LoadLevelAsync(1);
        passTime = 0;
    }
	
	// Update is called once per frame
	void Update () {
        // Progress is 0 to 1, shown as a percentage, e.g. 0.456 gives "Loading...45.6%".
        loadingLabel.text = string.Format("Loading...{0:0.0}%", async.progress * 100);
	}
}
