/*
 * Keeps the energy meter for the blast. Each AddEnergy call from a scoring hit adds 2 toward 100,
 * both bar images grow with the fraction, and the fire button is enabled only when the meter is
 * full. FireEnergy, when the meter is full and the game is running, empties it, sets
 * DropItemManager.isFireStart so bottom contacts are ignored, and spawns the blast under this
 * object at y = -12.
 */
using UnityEngine;
using UnityEngine.UI;


public class ExController : MonoBehaviour
{

    /// <summary>
    /// Reached after 50 AddEnergy calls, since steps of 2 from 0 land exactly on 100.
    /// </summary>
    private static readonly float maxEnergy = 100f;

    public GameObject exObj;

    public Button fireButton;

    public RectTransform leftValueImage;

    public RectTransform rightValueImage;

    public int valueImageHeight = 10;
    public int maxValueImageWidth = 355;

    //当前能量值
    private float currentEnergy = 0;

    private float progressValue = 0;

    private static ExController _instance;

    public static ExController Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        currentEnergy = 0;
        progressValue = 0;

        UpdateView();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public bool IsEnergyFulled()
    {
        return currentEnergy >= maxEnergy;
    }

    //增加能量方法
    public void AddEnergy()
    {

        if (currentEnergy >= maxEnergy)
        {
            return;
        }

        currentEnergy += 2;

        progressValue = currentEnergy / maxEnergy;

        UpdateView();
    }

    //使用能量的方法
    public void FireEnergy()
    {
        if (IsEnergyFulled() && !DropItemManager.Instance.isStop)
        {

            currentEnergy = 0;
            progressValue = 0;

            UpdateView();


            DropItemManager.Instance.isFireStart = true;


            GameObject go = Instantiate(exObj, transform);

            go.transform.position = new Vector3(0, -12, 0);

        }

    }

    //更新View视图
    private void UpdateView()
    {
        // Both bars use the same fraction; at 40 energy each is 0.4 × 355 = 142 wide.
        leftValueImage.sizeDelta = new Vector2(maxValueImageWidth * progressValue, valueImageHeight);
        rightValueImage.sizeDelta = new Vector2(maxValueImageWidth * progressValue, valueImageHeight);

        if (IsEnergyFulled())
        {
            fireButton.interactable = true;
        }
        else
        {
            fireButton.interactable = false;
        }

    }

}
