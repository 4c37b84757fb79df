/*
 * Drives the loading screen. It starts user initialisation, loads the "Main" scene in the
 * background with activation held back, shows one random pet model and cycles the dots after
 * "Loading". Two conditions must both hold before the scene is switched on: LoadScene must have
 * counted curProgress up to 100, and OnUserInit must have reported success. Update polls for both.
 * A failed initialisation shows a Retry box that calls InitGame again. The UserInit handler stays
 * subscribed across retries and is removed only when the scene is finally activated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using Beltera;
using XHFrameWork;


public class Loading : MonoBehaviour
{
    public Slider LoadingBar;

    public Text ProgressText;
    public Text LoadingText;
    public Transform PetParentTrans;

    private AsyncOperation _asyncOperation;
    public Text PetNameLabel;


    private AsyncOperation op;
    private int curProgress;
    private bool allowNextSceneActive;

    void Start()
    {
       Load();
    }

    private void Load()
    {
        // The handler is subscribed before InitGame runs, so a result raised during that call
        // still reaches OnUserInit.
        GameManger.Instance.UserInit += OnUserInit;
        GameManger.Instance.InitGame();

        LoadOnePet();
        StartCoroutine(LoadScene());
        StartCoroutine(UpdateLoadingLabel());

    }

    private void ReLoad()
    {
        GameManger.Instance.InitGame();
    }

    private void OnUserInit(bool success)
    {
        if (success)
        {
            this.allowNextSceneActive = true;
        }
        else
        {
            // ReLoad is passed as the box's callback, and ShowNextScene later removes it from
            // onOKBtnClicked.
            DDOLSingleton<WarningWindowManager>.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.BlueWarning, string.Empty, "Network error.", "Retry", string.Empty), ReLoad);
        }
    }

    private void ShowNextScene()
    {
        GameManger.Instance.UserInit -= OnUserInit;

        DDOLSingleton<WarningWindowManager>.Instance.RemoveOriginInstance();
        DDOLSingleton<WarningWindowManager>.Instance.onOKBtnClicked -= ReLoad;

        op.allowSceneActivation = true;
    }

    void Update()
    {
        // curProgress is written only in the second loop of LoadScene, so it passes 99 only when
        // the bar shows 100.
        if (curProgress > 99 && allowNextSceneActive)
        {
            ShowNextScene();
        }
    }


    IEnumerator LoadScene()
    {

        int displayProgress = 0;
        int toProgress = 0;

        op = SceneManager.LoadSceneAsync("Main");
        // With activation held back, op.progress stops at 0.9 and the scene waits until
        // ShowNextScene sets this flag.
        op.allowSceneActivation = false;


        while (op.progress < 0.9f)
        {
            toProgress = (int)(op.progress * 100);
            // The shown value climbs by one percent per frame toward the real progress. For
            // example, if progress reads 0.42, the bar steps from its current value up to 42.
            while (displayProgress < toProgress)
            {
                ++displayProgress;
                SetLoadingPercentage(displayProgress);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }


        // After the real load stops at 90, the bar is walked on to 100 one step per frame.
        while (displayProgress < 100)
        {
            ++displayProgress;
            displayProgress = Mathf.Min(displayProgress, 100);
            curProgress = displayProgress;
            SetLoadingPercentage(displayProgress);
            yield return new WaitForEndOfFrame();
        }

    }

    private void SetLoadingPercentage(int progress)
    {
        this.ProgressText.text = progress.ToString() + "%";
        this.LoadingBar.value = progress;
    }

    private void SetLabel(int value)
    {
        this.ProgressText.text = value.ToString() + "%";
    }

    private IEnumerator UpdateLoadingLabel()
    {
        while (true)
        {
            float wait = .5f;
            string loadingStr = LoadingText.text;
            // Longer dot runs are tested first because "..." also contains ".." and ".". The text
            // therefore goes "Loading." to "Loading.." to "Loading..." and back to "Loading",
            // every half second.
            if (loadingStr.Contains("..."))
            {
                LoadingText.text = "Loading";
                yield return new WaitForSeconds(wait);
            }
            else if (loadingStr.Contains(".."))
            {
                LoadingText.text = "Loading...";
                yield return new WaitForSeconds(wait);
            }
            else if (loadingStr.Contains("."))
            {
                LoadingText.text = "Loading..";
                yield return new WaitForSeconds(wait);
            }
            else
            {
                LoadingText.text = "Loading.";
                yield return new WaitForSeconds(wait);
            }
        }
    }

    private void LoadOnePet()
    {
        string path = UtilPath.GetOneRandomPet();
        int index = path.LastIndexOf('/');
        // The label is the text after the last '/'. If the path has no '/', LastIndexOf gives -1
        // and the whole path is used.
        string name = path.Substring(index + 1);
        PetNameLabel.text = name;

        GameObject go = Resources.Load<GameObject>(path);
        GameObject copy = GameObject.Instantiate(go);
        copy.transform.parent = PetParentTrans;
        Vector3 scale = copy.transform.localScale;
        copy.transform.localPosition = new Vector3(0, 0, -200f);
        // Models whose name contains "Motres" get a fixed scale of 800. Every other model is drawn
        // at seven times its prefab scale.
        if (copy.name.Contains("Motres"))
        {
            copy.transform.localScale = new Vector3(800, 800, 800);
        }
        else
        {
            copy.transform.localScale = scale * 7f;
        }
        copy.transform.localEulerAngles = new Vector3(0, 250f, 0);

        SetLayer(copy.transform, "UI");
    }

    private void SetLayer(Transform trans, string lname)
    {
        // GetComponentsInChildren includes the root's own Transform, so the root and its active
        // descendants all move to the named layer.
        Transform[] ts = trans.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            t.gameObject.layer = LayerMask.NameToLayer(lname);
        }
    }
}
