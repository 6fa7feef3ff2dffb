/*
 * Runs one round of the orbit game: each Update spins rotatedObj, which carries the mummy, shows
 * or hides tombs by their angle from a reference point, and turns the circle once enough laps are
 * done. ChangeOrbit moves the mummy between the external and internal orbit parents. EndOfCircle
 * counts laps, pays coins and raises both speeds, while GameOver saves results, posts scores and
 * opens the popup after a delay. Boosters drop through the dropBooster coroutine, and their
 * effects run as coroutines that change slowCof, isRun and the rotation. The isRun flag is the
 * switch that Update, the public handlers and the coroutines check or set to pause and resume
 * play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class MyGame : MonoBehaviour {

    /// <summary>
    /// Pairs the friend shown as the rival with the ProfileView created for them, so EndOfCircle
    /// can rewrite that view's score text with the laps still needed.
    /// </summary>
    private class ChallengeFriend
    {
        public MyFacebook.FrInfo info;
        public ProfileView profileView;

        public ChallengeFriend(MyFacebook.FrInfo f, ProfileView pV)
        {
            this.info = f;
            this.profileView = pV;
        }
    }

    public RectTransform rotatedObj;
    public RectTransform externalObj;
    public RectTransform internalObj;
    public RectTransform mummy;
    public RectTransform referencePoint;
    public RectTransform circle;
    public RectTransform particlesRect;
    public RectTransform boosterWrapper;
    public Transform boosterPoint;
    public Transform friendView;
    public RectTransform boosterPointWrapper;

    public ParticleSystem particles;
    public MummyParticles mummyParticles;

    public Animator gameOverAnimator;
    public Animator gameAnimator;
    public Animator circleAnimator; 

    public Text currentScores;
    public Text bestResult;
    public Text timeView;

    public GameObject btnContinue;
    public GameObject educationInfo;
    public GameObject profilePrefab;
    public GameOverPopup gameoverPopup;

    /// <summary>
    /// Incremented by each ContinueClick and reset to zero by Restart.
    /// </summary>
    [HideInInspector]
    public int keyCof = 0;
    /// <summary>
    /// Incremented by each Restart.
    /// </summary>
    [HideInInspector]
    public int launches = 0;

    /// <summary>
    /// Set in Awake by the first MyGame; a later instance only logs an error and leaves this
    /// pointing at the first.
    /// </summary>
    public static MyGame instance;

    private float speed = 0f;
    private float circleSpeed = 0f;

    private Mummy mummyScript;

    /// <summary>
    /// Half of this is subtracted from the half width of the tombs' parent to give the radius the
    /// tombs sit on.
    /// </summary>
    private float tombOffset = 310f;
    /// <summary>
    /// Rotates the whole ring of tombs by this many degrees.
    /// </summary>
    private float angleOffset = 30f;
    /// <summary>
    /// Laps completed in the current run; this is the score.
    /// </summary>
    private int circles = 0;
    /// <summary>
    /// How many times in a row the same tomb orientation has been picked.
    /// </summary>
    private int reps = 0;
    /// <summary>
    /// Coins earned in this run, handed to the game-over popup.
    /// </summary>
    private int receivedCoins;

    private Tomb.TombOrientation preTombType;
    private List<Tomb> tombs = new List<Tomb>();
    private GameData data;
    /// <summary>
    /// True until the first EndOfCircle call, which it consumes without scoring.
    /// </summary>
    private bool isStart = true;
    private bool isRun = false;
    private bool isContinue = false;
    /// <summary>
    /// True while a dropBooster timer is counting; clearing it makes that timer quit on its next
    /// frame.
    /// </summary>
    private bool isDrop = false;
    /// <summary>
    /// Set by Restart so that the next EndOfCircle resumes play instead of scoring a lap.
    /// </summary>
    private bool isRestart = false;
    /// <summary>
    /// Multiplies both rotation speeds: 1 is normal speed, and the slow booster moves it toward
    /// Config.slowCof and back.
    /// </summary>
    private float slowCof = 1f;
    /// <summary>
    /// The z angle at which a continue or rush ended; checkTombs shows fixed tombs until the
    /// rotation has moved more than 70 degrees past it.
    /// </summary>
    private float continueAngle = 0;

    private Booster currentBooster;

    private int tuttorialId = 0;
    /// <summary>
    /// Rotating around the negative z axis makes eulerAngles.z fall, wrapping from 0 to just under
    /// 360.
    /// </summary>
    private Vector3 rotDir = new Vector3(0, 0, -1);
    private Vector3 rotDirCircle = new Vector3(0, 0, -1);
    private ChallengeFriend challengeFriend;
    /// <summary>
    /// Descending z angles at which the tutorial pauses, matching the falling rotation; tuttorialId
    /// indexes the next stop.
    /// </summary>
    private float[] tuttorialAngles = new float[] { 265, 210, 143, 90 };

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogError("Game dublicate!");
        }

        //Report scres

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MyFacebook.instance.PostScores();
            MyGPG.instance.PostScores();
            // On mobile, best scores are reposted and achievement progress is sent every time the
            // game scene wakes.
            StartCoroutine(reportAchivements());
        }
    }

	void Start () 
    {
        // Data must be loaded before showBestResult reads the best result.
        data = GameData.Get();

        speed = Config.startSpeed;

        showBestResult();
        instantiateFriend();
        
        // The list order is whatever FindGameObjectsWithTag returns, and the fixed-tomb code in
        // checkTombs addresses tombs by index up to 4.
        GameObject[] tombsObj = GameObject.FindGameObjectsWithTag("tomb");

        for (int i = 0; i < tombsObj.Length; i++)
        {
            tombs.Add(tombsObj[i].GetComponent<Tomb>());
        }

        mummy.SetParent(externalObj);
        mummy.anchoredPosition = Vector2.zero;

        mummyScript = mummy.GetComponent<Mummy>();

        // The pool is initialized here, before any dropBooster call can pull from it.
        BoosterPool.Get().Initialize(2);

        // Needs the tomb list filled above, because it divides the ring by its count.
        distributionTombs();
        showCircles();

        AppSoundManager.Get().PlayMusic(Music.Type.game);
	}
	
	void Update () 
    {
        if (!isRun) 
            return;

        checkTombs();
        rotateMummy();
        rotateCircle();

        // In the tutorial, play halts and the hint appears once the angle falls below the current
        // stop; ChangeOrbit resumes play and moves to the next stop.
        if (data.tutorial)
        {
            if (rotatedObj.eulerAngles.z < tuttorialAngles[tuttorialId])
            {
                isRun = false;
                educationInfo.SetActive(true);
            }
        }
	}

    /// <summary>
    /// Shows the first friend in friendsInfo whose score is not zero as the rival. The prefab is
    /// created only on the first call, and later calls reuse its view.
    /// </summary>
    private void instantiateFriend()
    {
        if (FB.IsLoggedIn)
        {
            foreach (MyFacebook.FrInfo f in MyFacebook.instance.friendsInfo)
            {
                //no instantiate users without results
                if (f.score.ToString() == "0")
                {
                    continue;
                }

                if (this.challengeFriend == null)
                {
                    GameObject temp = Instantiate(profilePrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    temp.transform.SetParent(friendView);

                    temp.transform.localScale = Vector3.one;
                    temp.transform.localPosition = Vector3.zero;

                    ProfileView pV = temp.GetComponent<ProfileView>();

                    this.challengeFriend = new ChallengeFriend(f, pV);
                }

                this.challengeFriend.info = f;

                this.challengeFriend.profileView.name.text = this.challengeFriend.info.name.ToString();
                this.challengeFriend.profileView.score.text = this.challengeFriend.info.score.ToString();
                this.challengeFriend.profileView.img.sprite = this.challengeFriend.info.sprite;
                break;
            }
        }
    }

    /// <summary>
    /// Places the tombs evenly on a circle and turns each one by its position angle plus 270, which
    /// is the same as minus 90, so its local up axis points outward along the radius. For example,
    /// with six tombs the step is 60, so tomb 0 sits at 60 + 30 = 90 degrees, straight up, with
    /// rotation 360.
    /// </summary>
    private void distributionTombs()
    {
        float tombAngle = 360f / tombs.Count;
        // For example, a parent 1000 wide gives 500 - 155 = 345.
        float span = (tombs[0].transform.parent.GetComponent<RectTransform>().rect.width / 2f) - (tombOffset / 2f);

        for (int i = 0; i < tombs.Count; i++)
        {
            float posX = Mathf.Cos((tombAngle * (i + 1f) + angleOffset) * Mathf.Deg2Rad) * span;
            float posY = Mathf.Sin((tombAngle * (i + 1f) + angleOffset) * Mathf.Deg2Rad) * span;

            tombs[i].tomb.anchoredPosition = new Vector2(posX, posY);

            tombs[i].tomb.localRotation = Quaternion.Euler(new Vector3(0, 0, tombAngle * (i + 1) + 270f + angleOffset));
        }
    }

    private void checkTombs()
    {
        //check don't spawn
        if ((circles == 0 && (rotatedObj.eulerAngles.z > 270f || rotatedObj.eulerAngles.z == 0)) || isContinue)
        {
            if (isContinue)
            {
                // DeltaAngle gives continueAngle minus the current angle, wrapped to ±180, and it
                // grows as z falls. For example, continuing at 200 and now at 125 gives 75, which
                // ends the grace period.
                if (Mathf.DeltaAngle(rotatedObj.eulerAngles.z, continueAngle) > 70f)
                {
                    isContinue = false;
                }
            }

            if (!data.tutorial)
            {
                tombs[3].ShowTomb(Tomb.TombOrientation.top);
            }

            if (data.tutorial)
            {
                tombs[3].ShowTomb(Tomb.TombOrientation.bottom);
                tombs[4].ShowTomb(Tomb.TombOrientation.top);
                tombs[2].ShowTomb(Tomb.TombOrientation.top);
                tombs[1].ShowTomb(Tomb.TombOrientation.bottom);
            }

            return;
        }

        for (int i = 0; i < tombs.Count; i++)
        {
            // The angle between the two world positions, taken as vectors from the world origin.
            float angle = Vector3.Angle(referencePoint.position, tombs[i].tomb.position);

            if (angle < 50f && !tombs[i].isShow)
            {
                // The integer Random.Range excludes its upper bound, so every orientation in the
                // enum can be picked.
                Tomb.TombOrientation val = (Tomb.TombOrientation)Random.Range(0, System.Enum.GetNames(typeof(Tomb.TombOrientation)).Length);

                if (val != preTombType)
                {
                    reps = 0;
                }

                // After three equal picks in a row, the fourth is forced to the other orientation.
                // For example, top, top and top leave reps at 3, so a fourth top turns into bottom
                // and reps restarts at 1. Any value other than bottom becomes bottom.
                if (reps >= 3)
                {
                    reps = 0;

                    if (val == Tomb.TombOrientation.bottom)
                    {
                        val = Tomb.TombOrientation.top;
                    }
                    else
                    {
                        val = Tomb.TombOrientation.bottom;
                    }
                }

                reps += 1;

                preTombType = val;

                tombs[i].ShowTomb(val);
            }
            else if (angle > 130f && tombs[i].isShow && !data.tutorial)
            {
                tombs[i].HideTomb();
            }
        }
    }

    private void rotateCircle()
    {
        // The circle stays still until Config.startCircleRotLvl laps are done.
        if (circles >= Config.startCircleRotLvl)
        {
            circle.RotateAround(circle.position, rotDirCircle, circleSpeed * Time.deltaTime * slowCof);
        }
    }

    private void rotateMummy()
    {
        // The floor of startSpeed keeps the slow booster from pushing the mummy below the starting
        // speed.
        float val = Mathf.Max(Config.startSpeed * Time.deltaTime, speed * Time.deltaTime * slowCof);

        rotatedObj.RotateAround(rotatedObj.position, rotDir, val);
    }

    private void showBestResult()
    {
        bestResult.text = "Best: " + data.bestResult.ToString();
    }

    private void showCircles()
    {
        currentScores.text = circles.ToString();
    }

	public void GameOver()
    {
        // Ignored when play is paused. A shield absorbs the hit and play goes on.
        if (!isRun)
            return;

        if (mummyScript.isShield)
        {
            mummyScript.HideShield();
            return;
        }

        isRun = false;
        // Clearing isDrop makes any pending dropBooster timer exit.
        isDrop = false;

        mummyParticles.SetPosition(mummy.position);
        mummyParticles.Emit(2);

        // The mummy is moved far off screen rather than disabled, and Restart moves it back to the
        // orbit.
        mummy.transform.localPosition = new Vector3(9999, 9999, 0);

        if (currentBooster != null)
        {
            BoosterPool.Get().Push(currentBooster.gameObject);
            currentBooster = null;
        }

        if (circles > data.bestResult)
        {
            data.bestResult = circles;
        }

        // Continue subtracts these laps again, so a continued run is added once, when it finally
        // ends.
        data.circles += circles;

        data.AddResultForStreak(circles);

        data.save();

        // Runs before postAllres so the friends list is already reordered when scores are posted.
        checkChallenge();

        StartCoroutine(postAllres());

        AppSoundManager.Get().PlaySfx(Sfx.Type.sfx_crash);
    }

    /// <summary>
    /// If the player beat their own recorded score, their entry is removed, given the new score and
    /// reinserted just after the last friend whose score is not lower. This keeps a list sorted
    /// from high to low in order. Friends with an equal score stay ahead of the player.
    /// </summary>
    private void checkChallenge()
    {
        if (FB.IsLoggedIn && MyFacebook.instance.friendsInfo != null)
        {
            MyFacebook.FrInfo player = MyFacebook.instance.friendsInfo.Find(o => o.id.ToString() == FB.UserId);

            if (circles > System.Convert.ToInt32(player.score))
            {
                MyFacebook.instance.friendsInfo.Remove(player);

                player.score = circles;

                // Counts back from the end over friends with lower scores.
                int index = MyFacebook.instance.friendsInfo.Count;

                // For example, with scores 50, 30 and 10 and a new 35, the index goes from 3 to 2
                // (10) and then to 1 (30), stops at 50, and the player is inserted at index 1.
                foreach (MyFacebook.FrInfo f in Enumerable.Reverse(MyFacebook.instance.friendsInfo))
                {
                    if (System.Convert.ToInt32(f.score) < circles)
                    {
                        index--;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                MyFacebook.instance.friendsInfo.Insert(index, player);
            }
        }
    }

    /// <summary>
    /// Posts to each service on a separate frame on mobile, then starts the popup coroutine.
    /// </summary>
    private IEnumerator postAllres()
    {
        yield return new WaitForEndOfFrame();

        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer))
        {
            MyFacebook.instance.PostScores();

            yield return new WaitForEndOfFrame();

            MyApp42.instance.PostScoresInLeaderBoard(circles);

            yield return new WaitForEndOfFrame();

            MyGPG.instance.PostScores();

            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(showPopup());

        yield return null;
    }

    private IEnumerator showPopup()
    {
        // Shows the popup half a second after the crash.
        yield return new WaitForSeconds(0.5f);

        gameoverPopup.ShowPopup(circles, receivedCoins);

        yield return null;
    }

    /// <summary>
    /// Sends 100 percent again for each unlocked achievement, one per frame, then sends percentage
    /// progress for each circle achievement that is still locked.
    /// </summary>
    private IEnumerator reportAchivements()
    {
        yield return new WaitForEndOfFrame();

        //check report
        for (int i = 0; i < data.unlockedAchivements.Count; i++)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(Achivements.achivementsId[data.unlockedAchivements[i]],100.0f, (bool succes) => { });
            yield return new WaitForEndOfFrame();
        }

        //send report
        for (int i = 0; i < Achivements.circles.Length; i++)
        {
            //check repord
            if (data.unlockedAchivements.Exists(o => o == Achivements.circles[i]))
                continue;
            
            // The target lap count is read from the digits in the entry's string form. For
            // example, a target of 100 with 40 total laps reports 40 percent.
            int cir = System.Convert.ToInt32(new string(Achivements.circles[i].ToString().Where(c => char.IsDigit(c)).ToArray()));

            float val = ((float)data.circles / cir) * 100f;

            GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(Achivements.achivementsId[Achivements.circles[i]], val, (bool succes) => { });
        }

        yield return null;
    }

    public void Restart()
    {
        this.launches += 1;

        // The rival view is refreshed, since checkChallenge may have reordered the friends list.
        this.instantiateFriend();

        keyCof = 0;
        circles = 0;
        receivedCoins = 0;
        speed = Config.startSpeed;
        circleSpeed = 0;

        showCircles();
        showBestResult();

        mummy.SetParent(externalObj);
        mummy.anchoredPosition = Vector2.zero;

        // Both rotations go back to zero, so the next run starts with the first-lap fixed tombs
        // again.
        rotatedObj.localEulerAngles = Vector3.zero;
        circle.localEulerAngles = Vector3.zero;

        for (int i = 0; i < tombs.Count; i++)
        {
            tombs[i].HideAll();
        }

        isRun = true;

        if (currentBooster != null)
        {
            BoosterPool.Get().Push(currentBooster.gameObject);
            currentBooster = null;
        }

        mummy.gameObject.SetActive(true);
        mummyScript.HideShieldManually();
        // The next EndOfCircle only clears this flag and does not count a lap.
        isRestart = true;

        StartCoroutine(dropBooster());
    }

    public void StartGame()
    {
        AppSoundManager.Get().PlaySfx(Sfx.Type.sfx_btn_click);

        isRun = true;
        educationInfo.SetActive(false);

        gameAnimator.Play("startGame", 0, 0);

        // Starts the first 15-second booster timer.
        StartCoroutine(dropBooster());
    }

    /// <summary>
    /// Lowers slowCof from 1 to Config.slowCof over timeForRetriveSpeed seconds, holds it for the
    /// duration of the slow booster's upgrade level, then raises it back to 1 over the same time.
    /// For example, with a time of 0.5, cof grows by 2 per second, so each ramp takes half a
    /// second.
    /// </summary>
    private IEnumerator startSlowBooster()
    {
        float cof = 0;
        float startVal = 1f;
        float endVal = Config.slowCof;

        while (cof < 1)
        {
            cof += Time.deltaTime * (1f / Config.timeForRetriveSpeed);
            cof = Mathf.Min(1, cof);
            this.slowCof = Mathf.Lerp(startVal, endVal, cof);
            yield return new WaitForEndOfFrame();
        }

        int lvl = data.boostersLvls[Booster.Type.slow.ToString()];

        yield return new WaitForSeconds(Booster.boosterUpgrades[Booster.Type.slow][lvl]);

        cof = 0;
        // The return ramp starts from wherever slowCof stands now.
        startVal = slowCof;

        while (cof < 1)
        {
            cof += Time.deltaTime * (1f / Config.timeForRetriveSpeed);
            cof = Mathf.Min(1, cof);
            this.slowCof = Mathf.Lerp(startVal, 1f, cof);
            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    /// <summary>
    /// Gets a continue ready: puts the mummy back on its orbit, clears the tombs and lines the
    /// circle up with the rotation. Continue resumes play afterwards.
    /// </summary>
    public void ContinueClick()
    {
        AppSoundManager.Get().PlaySfx(Sfx.Type.sfx_btn_click);

        mummy.anchoredPosition = Vector2.zero;
        mummyScript.HideShieldManually();

        gameAnimator.Play("prepareContinue");

        for (int i = 0; i < tombs.Count; i++)
        {
            tombs[i].HideAll();
        }

        circle.eulerAngles = rotatedObj.eulerAngles;

        // Starts the grace period that checkTombs measures against.
        continueAngle = rotatedObj.eulerAngles.z;
    
        keyCof += 1;
    }

    public void Continue()
    {
        gameAnimator.Play("continue");

        // Undoes what GameOver added, both the lap total and the streak entry, because the next
        // GameOver will record this run again.
        data.circles -= circles;
        data.streak.RemoveAt(data.streak.Count - 1);

        isRun = true;
        isContinue = true;
        // Clears isDrop so the new dropBooster call is not refused.
        isDrop = false;

        if (currentBooster != null)
        {
            BoosterPool.Get().Push(currentBooster.gameObject);
            currentBooster = null;
        } 

        StartCoroutine(dropBooster());
    }

	/// <summary>
	/// The first call after the scene starts and the first call after a Restart only change flags
	/// and score nothing.
	/// </summary>
	public void EndOfCircle()
    {
        if (isStart)
        {
            isStart = false;
            return;
        }

        if (isRestart)
        {
            isRun = true;
            isRestart = false;
            return;
        }

        circles += 1;

        // Integer division raises the payout in steps. For example, with increaseCoinsLvl 10 and
        // coinsPerLvl 5, laps 1 to 9 pay 5 coins and lap 10 pays 10.
        int coins = (circles / Config.increaseCoinsLvl + 1) * Config.coinsPerLvl;

        if (data.doubleCoins)
        {
            coins *= 2;
        }

        this.receivedCoins += coins;
        data.coins += coins;

        ItemsManager.instance.ShowCoins();

        if (challengeFriend != null && challengeFriend.profileView != null)
        {
            // Shows how many laps are still needed to pass the rival, or "beaten" once that count
            // is zero or below.
            int val = System.Convert.ToInt32(challengeFriend.info.score);
            val -= circles;

            string text;

            if (val <= 0)
            {
                text = "beaten";
            }
            else
            {
                text = val.ToString();
            }

            challengeFriend.profileView.score.text = text;
        }

        // Speed grows in a straight line with laps, up to Config.maxSpeed.
        speed = Config.startSpeed + Config.stepSpeed * circles;
        speed = Mathf.Min(Config.maxSpeed, speed);

        // Circle speed is counted from startCircleRotLvl, the circle from which the circle turns,
        // so it starts at startCircleSpeed.
        circleSpeed = Config.startCircleSpeed + (circles - Config.startCircleRotLvl) * Config.stepCircleSpeed;
        circleSpeed = Mathf.Min(Config.maxCircleSpeed, circleSpeed);

        // The circle flips direction every reverseCircleDirLvl laps, counted from
        // startCircleRotLvl. Because negative multiples also leave a remainder of 0, a flip can
        // also happen on a lap before the circle starts turning.
        if ((circles - Config.startCircleRotLvl) % Config.reverseCircleDirLvl == 0)
        {
            rotDirCircle.z = -rotDirCircle.z;
        }

        showCircles();

        circleAnimator.Play("gotCircle", 0, 0);
    }

    public void PostScoreInFacebook()
    {
        MyFacebook.instance.PostResult(circles);
    }

    public void PostScoresInTwitter()
    {
        MyTwitter.instance.PostResult(circles);
    }

    public void ChangeOrbit()
    {
        // A tap while the tutorial hint is shown dismisses it, moves to the next stop or ends the
        // tutorial and starts boosters, then resumes play and still switches the orbit.
        if (data.tutorial && !isRun && educationInfo.activeSelf)
        {
            educationInfo.SetActive(false);

            if (tuttorialId < tuttorialAngles.Length - 1)
            {
                tuttorialId += 1;
            }
            else
            {
                data.tutorial = false;
                data.save();

                StartCoroutine(dropBooster());
            }
            isRun = true;
        }
        else if (!isRun || (data.tutorial && isRun))
        {
            return;
        }

        if (mummy.parent == externalObj)
        {
            mummy.SetParent(internalObj);
        }
        else
        {
            mummy.SetParent(externalObj);
        }

        // SetParent keeps the world position, so the burst appears where the mummy left its old
        // orbit, before the line below snaps it onto the new one.
        particlesRect.position = mummy.position;
        particlesRect.eulerAngles = mummy.eulerAngles;

        mummy.anchoredPosition = Vector2.zero;

        particles.Emit(10);

        AppSoundManager.Get().PlaySfx(Sfx.Type.sfx_move);
    }

    public void CaughtBooster()
    {
        if (!isRun)
            return;

        // Returned to the pool before its type is read; the reference stays valid until it is
        // cleared below.
        BoosterPool.Get().Push(currentBooster.gameObject);

        // This succeeds because isDrop was already cleared when the booster was dropped.
        StartCoroutine(dropBooster());

        if (currentBooster.type == Booster.Type.slow)
        {
            StartCoroutine(startSlowBooster());
            StartCoroutine(setSlowTimer());
        }
        else if (currentBooster.type == Booster.Type.rush)
        {
            StartCoroutine(rushBooster());
        }
        else if (currentBooster.type == Booster.Type.shield)
        {
            mummyScript.ShowShield();
        }

        currentBooster = null;

        AppSoundManager.Get().PlaySfx(Sfx.Type.sfx_pickUpBooster);
    }

    /// <summary>
    /// Drives the on-screen countdown for the slow booster over its upgrade duration, running
    /// alongside startSlowBooster.
    /// </summary>
    private IEnumerator setSlowTimer()
    {
        yield return new WaitForEndOfFrame();

        int lvl = data.boostersLvls[Booster.Type.slow.ToString()];

        float timeRemaining = Booster.boosterUpgrades[Booster.Type.slow][lvl];
        float startTime = timeRemaining;

        BoosterTimer.instance.ShowView(Booster.Type.slow);

        while (timeRemaining > 0)
        {
            timeRemaining -= Time.deltaTime;
            BoosterTimer.instance.SetProgress(timeRemaining / startTime);

            yield return new WaitForEndOfFrame();
        }

        BoosterTimer.instance.HideView();

        yield return null;
    }

    /// <summary>
    /// Pauses normal play, hides the tombs and spins the ring a whole number of turns equal to the
    /// rush upgrade value. Afterwards it starts a continue grace period from where it stopped.
    /// </summary>
    private IEnumerator rushBooster()
    {
        isRun = false;

        for (int i = 0; i < tombs.Count; i++)
        {
            tombs[i].HideTomb();
        }

        yield return new WaitForSeconds(0.1f);

        float cof = 0;

        Vector3 startAngle = rotatedObj.eulerAngles;
        Vector3 endAngle = startAngle;


        int lvl = data.boostersLvls[Booster.Type.rush.ToString()];
        int count = Booster.boosterUpgrades[Booster.Type.rush][lvl];

        // Negative, because the normal rotation makes the angle fall.
        endAngle.z += -360 * count;

        while (cof < 1)
        {
            // cof grows by 2 / count per second, so the spin lasts count / 2 seconds. For example,
            // 4 turns take 2 seconds.
            cof += Time.deltaTime / count * 2f;
            cof = Mathf.Min(1, cof);
            rotatedObj.eulerAngles = Vector3.Lerp(startAngle, endAngle, cof);

            // Keeps the circle locked to the ring during the spin.
            this.circle.eulerAngles = rotatedObj.eulerAngles;

            yield return new WaitForEndOfFrame();
        }

        continueAngle = rotatedObj.eulerAngles.z;

        isRun = true;
        isContinue = true;

        yield return null;
    }

    /// <summary>
    /// Waits 15 seconds, stops early if isDrop is cleared, then drops a random booster type that
    /// the player still has in stock. Nothing drops if play is paused or a booster is already out.
    /// </summary>
    private IEnumerator dropBooster()
    {
        if (isDrop)
            yield break;

        isDrop = true;

        float tm = 15f;
        float curT = 0f;

        while (tm > curT)
        {
            if (!isDrop)
                yield break;
            curT += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        isDrop = false;

        if (!isRun || currentBooster != null)
            yield break;

        List<Booster.Type> allowBoosters = new List<Booster.Type>();

        for (int i = 0; i < System.Enum.GetNames(typeof(Booster.Type)).Length; i++)
        {
            Booster.Type type = (Booster.Type)i;

            // The slow booster cannot drop before lap 6.
            if (type == Booster.Type.slow && circles < 6)
                continue;

            // Only boosters the player has in stock drop.
            if (data.boosters[type.ToString()] <= 0)
                continue;

            allowBoosters.Add(type);
        }

        if (allowBoosters.Count == 0)
            yield break;

        currentBooster = BoosterPool.Get().Pull().GetComponent<Booster>();

        // Sits at the bottom edge of the mummy's current orbit parent, so the booster appears on
        // the orbit the mummy is on.
        boosterPoint.localPosition = new Vector3(0, -mummy.parent.GetComponent<RectTransform>().rect.height / 2f, 0);

        float ang = boosterPointWrapper.eulerAngles.z;

        float step = 360f / tombs.Count;
        float resAngle = 0;

        // Finds the tomb within half a step of the wrapper's angle and aims half a step before it,
        // which places the booster between two tombs.
        for (int i = 0; i < tombs.Count; i++)
        {
            float tombAngle = tombs[i].tomb.eulerAngles.z;

            if (Mathf.Abs(Mathf.DeltaAngle(ang, tombAngle)) <= step / 2f)
            {
                resAngle = tombAngle - step / 2f;
                break;
            }
        }

        boosterPointWrapper.eulerAngles = new Vector3(0, 0, resAngle);

        currentBooster.transform.position = boosterPoint.position;

        currentBooster.transform.SetParent(boosterWrapper);
        // The booster keeps its world position and angle, while the wrapper goes back to zero for
        // the next drop.
        currentBooster.transform.eulerAngles = Vector3.zero;
        boosterPointWrapper.localEulerAngles = Vector3.zero;

        Booster.Type ctype = allowBoosters[Random.Range(0, allowBoosters.Count)];

        currentBooster.SetType(ctype);

        // Each drop uses up one booster from the player's stock.
        data.boosters[ctype.ToString()] -= 1;

        ItemsManager.instance.ShowBoosters();

        yield return null;
    }
}
