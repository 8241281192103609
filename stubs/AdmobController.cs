// Stand-in for the ad service's controller (AdMob): shows no ads; its calls are logged.
using UnityEngine;

public class AdmobController : MonoBehaviour
{
    public static AdmobController Instance;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SceneLoading() => Debug.Log("ads: scene loading");
}
