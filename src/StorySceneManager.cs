/*
 * Shows a localized intro story with a typewriter effect, then moves to the Loading scene. Start
 * hides both labels and calls StartLabel after 1.2 s. When typing finishes, OnContinue runs a
 * second later and shows the continue prompt. A click counts only after that, and only once. It
 * fades in the gray overlay and loads "Loading" with "Map" set as the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class StorySceneManager : SceneSingleton<StorySceneManager> 
{
    /// <summary>
    /// Stops a second click from starting another fade and load.
    /// </summary>
    bool isTouched = false;

   public UILabel textLabel = null;
    public UILabel continueLabel = null;
    public UI2DSprite bg = null;
    public UISprite grayBg = null;

    /// <summary>
    /// Set only by OnContinue; clicks before then are ignored.
    /// </summary>
    bool isContinue = false;

    public AudioSource audioSource = null;
    public AudioClip[] audioclip;

    
    void Awake()
    {
        textLabel.text = Localization.Get("intro_story_0");
    }
    
    // Use this for initialization
	void Start () 
    {
        Invoke("StartLabel", 1.2f);
        textLabel.gameObject.SetActive(false);
        continueLabel.gameObject.SetActive(false);
	}

    void StartLabel()
    {
        textLabel.gameObject.SetActive(true);
        TypewriterEffect tw = textLabel.GetComponent<TypewriterEffect>();
        tw.onFinished.Add(new EventDelegate(() => 
        {
            Invoke("OnContinue", 1f);
        }));
    }

    public void PlayKeyboardSound()
    {
        // The integer overload excludes 4, so indices are 0 to 3 and audioclip needs at least four
        // clips.
        int randomNum = Random.Range(0, 4);
        audioSource.PlayOneShot(audioclip[randomNum]);
    }

    void OnContinue()
    {
        isContinue = true;
        continueLabel.gameObject.SetActive(true);
    }

    public void OnContinueButtonClicked()
    {
        if (isContinue == false)
        {
            return;
        }

        if (isTouched == true)
            return;

        isTouched = true;

        StartCoroutine("SceneOutNLoadScene");
    }

	// Update is called once per frame
	void Update () 
    {
	    
	}

    IEnumerator SceneOutNLoadScene()
    {
        grayBg.depth = 3;
        float timeStack = 0f;
        float goalTime = 2.6f;
        float alpha = grayBg.alpha;
        while (grayBg.alpha < 1f)
        {
            timeStack += Time.deltaTime;
            // Lerps from the starting alpha; from 0 it reaches 0.5 at 1.3 s and 1 at 2.6 s.
            grayBg.alpha = Mathf.Lerp(alpha, 1, timeStack / goalTime);
            yield return null;
        }

        Debug.Log("editor / Load next Scene");
        // Set before the Loading scene is requested below.
        LoadingSceneManager.nextSceneName = "Map";
        LoadSceneAsync();

        yield return null;
    }

    IEnumerator LoadSceneAsyncCoroutine()
    {
        // call LoadSceneAsync and yield it
        AsyncOperation loadStart = SceneManager.LoadSceneAsync("Loading");
        while (loadStart.progress < 1f)
        {
            Debug.Log(loadStart.progress);
            yield return null;
        }

        yield return loadStart;
    }

    void LoadSceneAsync()
    {
        // start the coroutine to load the scene
        StartCoroutine(LoadSceneAsyncCoroutine());
    }
}
