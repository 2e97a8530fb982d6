/*
 * Runs a lobby-and-slot-machine game module. After a loading screen the player picks a game set in
 * the lobby, and the roulette screen is prepared behind a second loading screen. Each spin deducts
 * the total bet, animates the wheels in coroutines and scores the stopped grid. Module events
 * (onLaunchModule, onLoadingScreenShow, onBackToLobby, onQuit, onUpdate) are filled in
 * Initialization and call their handlers in subscription order. The nested Roulette class owns the
 * wheel grid, paylines and payout rules, and reports wins, free spins and the end of a spin
 * through callbacks that this module turns into money, lighting, popups and text. Money, the timed
 * bonus and experience are read from PlayerPrefs on launch and written back on destroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DockStation;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

/// <summary>
/// Module component for the whole game: the nested Roulette does the scoring, while the outer class
/// handles money, bets, the bonus timer, lighting, screens and spin-button input.
/// </summary>
public class MGame_Slots : DockStation.Module
{
    /// <summary>
    /// When set, OnDestroy wipes all PlayerPrefs right after saving them, so the next launch starts
    /// from the default money, bonus step and experience.
    /// </summary>
    public bool ClearData = false;

    public GameObject screenLobby;
    public GameObject screenLoad;
    public GameObject screenRoulete;

    [SerializeField]
    Roulette roulette;

    [SerializeField]
    Parameters parameters;

    MVisualEffector mEffector;
    Experiense exp;
    VisualEffectsManager mngrVisualEffects;

    /// <summary>
    /// Set when a game set launch starts and cleared in OnBackToLobby; while it is set, further
    /// lobby game buttons are ignored, so only one load sequence runs at a time.
    /// </summary>
    bool bGamesetLaunched = false;

    /// <summary>
    /// These events start with empty handlers, so they can be invoked directly without a null
    /// check; Initialization and the launch handlers add the real subscribers, which run in the
    /// order they were added.
    /// </summary>
    event System.Action onLaunchModule = () => { };
    event System.Action onLoadingScreenShow = () => { };
    event System.Action onBackToLobby = () => { };
    event System.Action onUpdate = () => { };
    event System.Action onQuit = () => { };
    event System.Action<GameSet> onGamesetLaunch = (GameSet gs) => { };
    event System.Action onStartRouletteSpin = () => { };

    /// <summary>
    /// Inspector-set references and effect ids; the nested Experiense and VisualEffectsManager
    /// helpers receive this same instance and read it directly.
    /// </summary>
    [System.Serializable]
    class Parameters
    {
        /// <summary>
        /// Indexed by the same game id as gamesets; LaunchGameInLobbyByID plays the launch effect
        /// on the button at that index.
        /// </summary>
        [Header("Кнопки запуска игры из Lobby")]
        [Header("Лобби")]
        public GameObject[] btnLaunchGame;

        [Header("Кнопка Lobby в верхней панели")]
        public Image btnLobby;

        [Header("Имя группы лампочек при загрузке")]
        public string loadingLightGroupName;

        [Header("Название программы лампочек закгрузки")]
        public string loadingLightProgrammID;

        /// <summary>
        /// The effects camera is turned off while a game is being entered and turned on again on
        /// return to the lobby.
        /// </summary>
        [Header("Камера с эффектами")]
        public GameObject goCameraFX;

        [Header("Красная палочка на выигрыше")]
        public Transform tsmRedWinLine;

        [Header("id эффекта для кнопки выбора игрового набора")]
        public string launchGamesetAnimationEffect = string.Empty;

        [Header("Шкала опыта")]
        [Header("Опыт")]
        public Image imgExpBar;
        [Header("Значение опыта")]
        public Text txtExperienceValue;
        [Header("Текущий уровень")]
        public Text txtCurrentLevel;

        [Header("Рулетка")]
        [Header("id эффекта для отображения крассной полосочки на выигрыше")]
        public string redWinLineShowAnimationEffect = string.Empty;

        [Header("id эффекта для скрывания крассной полосочки на выигрыше")]
        public string redWinLineHideAnimationEffect = string.Empty;

        /// <summary>
        /// timeToAutospin is how long, in seconds, the spin button must be held before autospin
        /// starts.
        /// </summary>
        [Header("Красная палочка на выигрыше")]
        [HideInInspector]
        public float timeToAutospin = 1f;

        [Header("id эффекта для отображения выигрышной коллекции")]
        public string winCollectionsAnimationEffect = string.Empty;

        /// <summary>
        /// Seconds each winning run stays highlighted before WinCollectionsDrawer moves on to the
        /// next one; Unity does not serialize readonly fields, so this stays at 3.
        /// </summary>
        [Header("Время для отображения одной коллекции")]
        public readonly float winCollectionsAnimationEffect_showTime = 3f;

        /// <summary>
        /// Game sets are chosen by lobby button id; each entry's folder name is appended to the
        /// sprite resource path, so matching folders must exist under Resources.
        /// </summary>
        [HideInInspector]
        [Header("Игровые наборы")]
        public GameSet[] gamesets = new GameSet[]
        {
            new GameSet()
            {
                BadgeSpritesGamesetPath = "drunky monkey"
            },
            new GameSet()
            {
                BadgeSpritesGamesetPath = "fruit shoot"
            }
        };
    }

    /// <summary>
    /// Names the resource subfolder that holds one game set's badge sprites plus its back and
    /// sticks images.
    /// </summary>
    [System.Serializable]
    public class GameSet
    {
        public string BadgeSpritesGamesetPath;
    }

    /// <summary>
    /// Holds the wheel grid, random badge generation, payline scoring and the free-spin loop; the
    /// outer module drives the wheel animation and listens to its callbacks.
    /// </summary>
    [System.Serializable]
    public class Roulette
    {
        /// <summary>
        /// Resource prefix; Initialize and LadeBadgesForCurrentGameset append the current game set
        /// folder to it.
        /// </summary>
        const string BadgeSpritesPath = "MGame_Slots/badge sprites/";
        /// <summary>
        /// Multiplier per bonus badge beyond two: with a bet per line of 10 and four bonus badges,
        /// the bonus win is 10 * 5 * 2 = 100.
        /// </summary>
        const int bonusKoef = 5;
        /// <summary>
        /// Free spins still owed; reset in Initialize, raised by scatter hits and spent one per
        /// finished spin in EndSpinBehavior.
        /// </summary>
        int freeSpins = 0;


        public Transform tsmRouletteFX;
        public Transform tsmFreeSpinsFX;

        [Header("фоновая картинка рулетки")]
        public Image imgRouletteBack;

        [Header("решётка на барабане рулетки")]
        public Image imgRouletteSticks;

        public Button btnSpin;
        [Header("Кнопка СПИН в разных состояниях")]
        public Sprite[] sBtnSpin;

        /// <summary>
        /// timeIncrese and timeDecrese are the spans in seconds over which RiseSpeed walks
        /// speedIncrese and speedDecrese; timeSpin is the full-speed hold between them.
        /// </summary>
        [Header("Переменные для анимации вращения колёс")]
        public float timeIncrese = 3f;
        public float timeSpin = 3f;
        public float timeDecrese = 3f;

        /// <summary>
        /// Speeds are in UI units moved per 0.01-second tick of SpinWheel; speedMin is both the
        /// threshold that ends deceleration and the speed used while braking.
        /// </summary>
        public float speedMax = 100f;
        public float speedMin = 5f;

        /// <summary>
        /// BetForAll splits the chosen bet across the active lines, while BetPerLine stakes it on
        /// each line; both SetBet and the outer total-bet calculation switch on this value.
        /// </summary>
        [Header("Какой тип ставки используется")]
        public BetType betType;

        /// <summary>
        /// Array order is column order for scoring; the paylines index five columns and Rules has
        /// probabilities only for wheels 0 to 4, so there must be no more than five wheels.
        /// </summary>
        [Header("колёса барабана с картинками")]
        public Wheel[] wheels;

        /// <summary>
        /// Overwritten in Initialize from the height of tz, so the Inspector value is not used once
        /// a session starts.
        /// </summary>
        [Header("высота Image элемента ячейки")]
        public float heightPic;

        [Header("расстояние между элементами")]
        public float spaceBetween;

        /// <summary>
        /// Badge list index that sits in the bottom visible row; SetImgPositionByIndex places it at
        /// y = 0, and CalculateWin reads rows upward from it.
        /// </summary>
        [Header("какой по счёту снизу элемент (от 0) будет считаться первым активным")]
        public int firstActiveIndex;

        /// <summary>
        /// Number of visible rows per wheel; the paylines in Rules reference rows 0 to 2, so this
        /// must be at least 3.
        /// </summary>
        [Header("сколько активных элементов вообще в колесе")]
        public int countActiveCells;

        /// <summary>
        /// Badges created per wheel; must be at least firstActiveIndex + countActiveCells so every
        /// visible row has a badge, with spare cells outside the visible rows for scrolling.
        /// </summary>
        [Header("сколько элементов вообще предзагружено")]
        public int countCellsInRow;


        /// <summary>
        /// Both curves are sampled on 0..1; speedDecrese is read from 1 back toward 0 during
        /// deceleration.
        /// </summary>
        [Header("Графики набора и снижения скорости")]
        public AnimationCurve speedIncrese;
        public AnimationCurve speedDecrese;


        [Header("префаб ячейки")]
        public RectTransform prefBadge;

        /// <summary>
        /// Built per game set by LadeBadgesForCurrentGameset; every badge type that Rules can
        /// generate needs at least one sprite, or GetSpriteForBadgeType indexes an empty list.
        /// </summary>
        [Header("списоки картинок значков для каждого типа")]
        Dictionary<BadgeType, List<Sprite>> dicBadgeSprites;

        /// <summary>
        /// Per-line stake used by scoring; SetBet writes it, and EndSpinBehavior sets it to 0 when
        /// a session ends with no free spins left.
        /// </summary>
        int betPerLine;
        /// <summary>
        /// Active payline count, taken in order from Rules.lines starting at index 0.
        /// </summary>
        int lines;
        /// <summary>
        /// cycleWin is the win of the current spin only; totalWin sums cycleWin across a paid spin
        /// and any free spins that follow, and is paid out and reset when the free spins run out.
        /// </summary>
        int cycleWin;              // <<<< Тут получается в итоге выигрышь
        int totalWin;

        /// <summary>
        /// isSpin stays true from InitiateRouletteSpin through all chained free spins until
        /// EndSpinBehavior finds none left; bet and line changes are refused meanwhile.
        /// </summary>
        public bool isSpin;
        public bool autoSpinEnabled;

        public MGame_Slots parent;
        public GameObject prefDrawingLine;
        private float[] activeCellYpos;

        /// <summary>
        /// These callbacks start as empty delegates; at launch the outer module subscribes
        /// TotalWinMoney, MoneyWinInfoUpdate, OnRouletteStop and InitiateRouletteSpin to them.
        /// </summary>
        public System.Action onRouletteStop = () => { };
        public System.Action<int> onCycleWinAction = (int i) => { };
        public System.Action<int> onTotalWinAction = (int i) => { };
        public System.Action onStartRouletteSpin = () => { };

        /// <summary>
        /// Receives the remaining free spin count after each free spin is spent.
        /// </summary>
        public System.Action<int> onFreeSpinsInfoUpdate = (int i) => { };

        public bool isDebug = true;

        /// <summary>
        /// LineRenderer objects made by DrawLine for the payline preview; kept until ClearAllLines
        /// and hidden while the wheels spin.
        /// </summary>
        public List<GameObject> lstDrawedLines;

        /// <summary>
        /// Set through the outer onGamesetLaunch event before Initialize, which needs it to build
        /// sprite paths.
        /// </summary>
        private GameSet currentGameset;

        /// <summary>
        /// Its rect height defines the badge cell height that Initialize copies into heightPic.
        /// </summary>
        public RectTransform tz;

        /// <summary>
        /// Converts the player's bet into the per-line stake. With BetForAll and 9 lines, a bet of
        /// 100 gives RoundToInt(11.1) = 11 per line; SetLines must already have run with a non-zero
        /// count.
        /// </summary>
        public void SetBet(int bet)
        {
            switch (betType)
            {
                case BetType.BetForAll:
                    betPerLine = Mathf.RoundToInt((float)bet / lines);
                    break;
                case BetType.BetPerLine:
                    betPerLine = bet;
                    break;
                default:
                    break;
            }
            print("bet (per line): " + betPerLine);
        }

        public void SetLines(int lines)
        {
            print("lines: " + lines);
            this.lines = lines;
        }

        /// <summary>
        /// Greys the spin button only while a manual spin is running; during autospin, and when
        /// idle, it stays white.
        /// </summary>
        public void BtnSpin_UpdateVisual()
        {
            if (isSpin)
            {
                if (autoSpinEnabled)
                {
                    btnSpin.image.color = Color.white;
                }
                else
                {
                    btnSpin.image.color = Color.gray;
                }
            }
            else
            {
                btnSpin.image.color = Color.white;
            }
        }

        /// <summary>
        /// Swaps the spin button sprite between index 0 (manual) and index 1 (autospin), so
        /// sBtnSpin needs at least two entries.
        /// </summary>
        public void SetAutoSpin(bool value)
        {
            if (value)
            {
                btnSpin.image.sprite = sBtnSpin[1];
                autoSpinEnabled = true;
            }
            else
            {
                btnSpin.image.sprite = sBtnSpin[0];
                autoSpinEnabled = false;
            }
        }

        public void SetGameset(GameSet gameset)
        {
            currentGameset = gameset;
        }

        /// <summary>
        /// Prepares a new session for the current game set. The order matters: Rules exist before
        /// any badge is generated, wheel indices are set before their probability lookups, and
        /// sprites are loaded and rouleteParent is set before the wheels fill their cells.
        /// activeCellYpos is computed last from the first wheel. Calling it again keeps the
        /// existing badge objects and drawn lines, only regenerating and hiding them.
        /// </summary>
        public void Initialize()
        {
            freeSpins = 0;
            cycleWin = 0;
            SetAutoSpin(false);
            BtnSpin_UpdateVisual();

            heightPic = tz.rect.height;
            // Rules are static and built once per process; later sessions reuse them.
            if (!Rules.isInitialized)
            {
                Rules.Initialize();
            }

            autoSpinEnabled = false;
            isSpin = false;
            BtnSpin_UpdateVisual();

            // Each wheel's index selects its probability rule in Rules, so it must match the
            // wheel's position in the array.
            for (int i = 0; i < wheels.Length; i++)
            {
                wheels[i].index = i;
            }

            LadeBadgesForCurrentGameset();
            imgRouletteBack.sprite = Resources.Load<Sprite>(BadgeSpritesPath + currentGameset.BadgeSpritesGamesetPath + "/back");
            imgRouletteSticks.sprite = Resources.Load<Sprite>(BadgeSpritesPath + currentGameset.BadgeSpritesGamesetPath + "/sticks");

            // Sizes the grid overlay to the width of its sprite's texture rectangle.
            imgRouletteSticks.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imgRouletteSticks.sprite.textureRect.width);

            Wheel.rouleteParent = this;
            foreach (Wheel w in wheels)
            {
                w.InitializeElements();
            }

            // On the first session the list is created; on later sessions previously drawn
            // paylines are kept but hidden.
            if (lstDrawedLines == null)
            {
                lstDrawedLines = new List<GameObject>();
            }
            else
            {
                SetLinesVisible(false);
            }

            // Y position of each visible row, bottom first, in the local space of the first
            // wheel's parent. With a start y of 0, height 100 and spacing 10, the rows sit at 0,
            // 110 and 220; DrawLine uses these values for payline points.
            activeCellYpos = new float[countActiveCells];
            for (int i = 0; i < countActiveCells; i++)
            {
                activeCellYpos[i] = wheels[0].startPosition.localPosition.y + i * (spaceBetween + heightPic);
            }
        }

        /// <summary>
        /// Rebuilds the type-to-sprites table for the current game set. Sprites are grouped by the
        /// part of their name before the first underscore, which must equal a BadgeType name; for
        /// example, a sprite named good_2 lands in the good list. Sprites with any other prefix are
        /// ignored.
        /// </summary>
        private void LadeBadgesForCurrentGameset()
        {
            dicBadgeSprites = new Dictionary<BadgeType, List<Sprite>>();

            Array bTypes = Enum.GetValues(typeof(BadgeType));
            foreach (var item in bTypes)
            {
                dicBadgeSprites.Add((BadgeType)item, new List<Sprite>());
            }

            Sprite[] sArr = Resources.LoadAll<Sprite>(BadgeSpritesPath + currentGameset.BadgeSpritesGamesetPath);
            foreach (Sprite s in sArr)
            {
                string nameType = s.name.Split('_')[0];

                foreach (var item in bTypes)
                {
                    if (nameType == item.ToString())
                    {
                        dicBadgeSprites[(BadgeType)item].Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a random sprite of the given type; Random.Range with int bounds excludes the
        /// upper bound, so every list entry can be chosen.
        /// </summary>
        public Sprite GetSpriteForBadgeType(BadgeType badgeType)
        {
            return dicBadgeSprites[badgeType][UnityEngine.Random.Range(0, dicBadgeSprites[badgeType].Count)];
        }

        /// <summary>
        /// Scores the stopped grid once per spin. Each SpinWheel coroutine calls this when its
        /// wheel stops, and the loop below returns until every wheel is stopped, so only the last
        /// wheel to stop does the scoring. It adds payline wins, then bonus and scatter effects,
        /// starts popups and hands off to EndSpinBehavior.
        /// </summary>
        public void CalculateWin()
        {
            foreach (var w in wheels)
            {
                if (w.state != Wheel.WheelState.stop)
                {
                    return;
                }
            }

            print("!=>       Calculating Win!: " + Time.time);
            print("!=>       bet: " + betPerLine);
            // betPerLine is zeroed when a session ends, so scoring the same stopped grid again
            // after that is rejected here with an error log.
            if (betPerLine == 0)
            {
                Debug.LogError("ДВОЙНОЙ ПОДСЧЁТВЫИГРЫША");
                return;
            }

            // workHeavyWin marks a run of five; scater and bonus count those badge types anywhere
            // in the visible grid, not only on paylines.
            bool workHeavyWin = false;
            int scater = 0;
            int bonus = 0;
            
            // Snapshot of the visible cells as [column, row], where row 0 is the bottom visible
            // row at firstActiveIndex.
            Badge[,] winTable = new Badge[wheels.Length, countActiveCells];      // 5 рядов          3 активных элемента
            for (int x = 0; x < wheels.Length; x++)
            {
                for (int y = 0; y < countActiveCells; y++)
                {
                    winTable[x, y] = wheels[x].lstBadges[firstActiveIndex + y];
                }
            }

            cycleWin = 0;

            // ====== определяем выигрыш ======= //
            Badge prevBadge = null;
            Badge curBadge = null;
            int totalCollect = 0;
            int countWild = 0;
            BadgeCollection curCollection = new BadgeCollection();       // выигрышный набор в текущей строке         -1 в кач-ве id значит, что у этой коллекции ещё нет id
            int[] curLine;                                             // номера ячеек для текущей линии выигрыша (то есть, какая колонка какую строку выбирает)
            List<Badge[]> lstWinBadges = new List<Badge[]>();          // значки, которые составляют выигрышную комбинацию (для отображения)
            List<Badge> curCollectList = new List<Badge>();
            List<Badge> curWildList = new List<Badge>();

            // цмкл по количеству линий выигрыша
            for (int iLine = 0; iLine < lines; iLine++)
            {
                // For each active payline, curLine gives the row each column uses; for example, {
                // 2, 1, 0, 1, 2 } starts in the top row, dips to the bottom row in the middle
                // column and rises again. Runs are matched by sprite instance id through uniqueId,
                // so two badges of the same type but different pictures do not match; the badge
                // type only chooses the payout factor.
                curLine = Rules.lines[iLine];
                prevBadge = null;
                curBadge = null;
                totalCollect = 0;
                countWild = 0;
                curCollection = new BadgeCollection(-1, BadgeType.wild);
                curCollectList.Clear();
                curWildList.Clear();

                // цмкл по колонкам для текущей линии
                for (int wheelIndex = 0; wheelIndex < wheels.Length; wheelIndex++)
                {
                    // Reads the cell that this payline uses in the current column.
                    curBadge = winTable[wheelIndex, curLine[wheelIndex]];

                    Debug.LogFormat("[{0},{1}] bT: {2}  ID:{3}", curLine[wheelIndex], wheelIndex, curBadge.badgeType, curBadge.uniqueId);

                    // countWild counts consecutive wilds; it resets on the next non-wild badge,
                    // and until then those wilds also count toward a run that starts after a
                    // break.
                    bool isWildBadge = (curBadge.badgeType == BadgeType.wild);
                    if (isWildBadge)
                    {
                        countWild++;
                        curWildList.Add(curBadge);
                    }

                    // The first column only opens a run. A leading wild opens it with id -1,
                    // meaning no picture has been fixed yet, so the next badge of any picture
                    // extends it.
                    if (wheelIndex == 0)                                  // колонку не обрабатываем, а только записываем смотрим комбинации
                    {
                        totalCollect = 1;
                        curCollection = isWildBadge ? new BadgeCollection(-1, BadgeType.wild) : new BadgeCollection(curBadge.uniqueId, curBadge.badgeType);
                        curCollectList.Add(curBadge);
                    }
                    else
                    {
                        // isBreak is true when the badge extends the current run: it shows the
                        // same picture, the run has no picture yet and adopts this one, or the
                        // badge is a wild.
                        bool isBreak = false;

                        // проверяем выигрышь только если все значки равны или компатибельны по типу
                        if (curBadge.uniqueId == curCollection.id)      // если значек в наборе равен по картинке
                        {
                            isBreak = true;
                        }
                        else if (curCollection.id == -1)                // если выигрышный набор ещё не сформирован
                        {
                            curCollection = new BadgeCollection(curBadge.uniqueId, curBadge.badgeType);
                            isBreak = true;
                        }
                        else if (isWildBadge)                           // обрабатываем выигрыщь только, если не дошли до вайлда
                        {
                            isBreak = true;
                        }

                        if (isBreak)
                        {
                            curCollectList.Add(curBadge);
                            totalCollect++;
                        }


                        // A badge that does not fit ends the run: the run so far is paid, then a
                        // new run starts at this badge together with the wilds directly before it.
                        // Example: A, A, wild, B, B pays a run of 3 (A, A, wild), then the run
                        // wild, B, B is counted as 3 at the last column.
                        if (!isBreak)
                        {
                            // высчитываем выигрышь в коллекции найденного выигрышного набора
                            int collectWin = Rules.CalculateCollectionWin(betPerLine, totalCollect, curCollection.type);
                            cycleWin += collectWin;

                            if (totalCollect == 5)
                            {
                                Debug.LogError("ФАНФАРЫ-БАРАБАНЫ, ТАКОЕ ВООБЩЕ БЫВАЕТ!");
                                workHeavyWin = true;
                            }

                            if (isDebug)
                            {
                                Debug.LogFormat("!equal – [w: {0}   col: {1}  wld: {2}   cT:{3}   win:{4}   total:{5}]", wheelIndex, totalCollect, countWild, curCollection.id, collectWin, cycleWin);
                            }

                            // отображение цветной линии, показывающей выигрыщную комбинацию
                            if (isDebug && collectWin > 0)
                            {
                                var colorRND = UnityEngine.Random.ColorHSV();
                                for (int i = 0; i < curCollectList.Count - 1; i++)
                                {
                                    Debug.DrawLine(curCollectList[i].rectTransform.transform.position, curCollectList[i + 1].rectTransform.transform.position, colorRND, 5f);
                                }
                            }


                            curCollection = new BadgeCollection(curBadge.uniqueId, curBadge.badgeType);

                            // Only paying runs are kept for the win highlight cycle.
                            if (collectWin > 0)
                            {
                                lstWinBadges.Add(curCollectList.ToArray());
                            }

                            totalCollect = 1 + countWild;

                            curCollectList.Clear();
                            foreach (var item in curWildList)
                            {
                                curCollectList.Add(item);
                            }
                            curCollectList.Add(curBadge);
                        }

                        // At the last column the open run is paid as well, whether a break just
                        // started it or it spans the whole line; a full run of five sets
                        // workHeavyWin.
                        if (wheelIndex == wheels.Length - 1)       // если это последняя колонка, подсчитываем выигрышь!
                        {
                            if (totalCollect == 5)
                            {
                                workHeavyWin = true;
                            }

                            // With betPerLine 10 and nine lines, five of one simple picture pay
                            // RoundToInt(10 * 18 * 1) = 180, and five good ones pay 10 * 18 * 1.15
                            // = 207.
                            int collectWin = Rules.CalculateCollectionWin(betPerLine, totalCollect, curCollection.type);
                            cycleWin += collectWin;

                            if (isDebug)
                            {
                                Debug.LogFormat("FINAL – [w: {0}   col: {1}  wld: {2}   cT:{3}   win:{4}   total:{5}    before:{6}]", wheelIndex, totalCollect, countWild, curCollection.id, collectWin, cycleWin, cycleWin);
                            }

                            if (collectWin > 0)
                            {
                                lstWinBadges.Add(curCollectList.ToArray());
                            }

                            // отображение цветной линии, показывающей выигрыщную комбинацию
                            if (isDebug && collectWin > 0)
                            {
                                var colorRND = UnityEngine.Random.ColorHSV();
                                for (int i = 0; i < curCollectList.Count - 1; i++)
                                {
                                    Debug.DrawLine(curCollectList[i].rectTransform.transform.position, curCollectList[i + 1].rectTransform.transform.position, colorRND, 5f);
                                }
                            }
                        }


                        // очищаем подсчёт вайлдов, если был не вайлд значёк
                        if (!isWildBadge)
                        {
                            countWild = 0;
                            curWildList.Clear();
                        }

                    }

                    prevBadge = curBadge;
                }
                Debug.Log(iLine + " ==================================================");
            }

            // бонус от количества скаттерных значков

            for (int height = 0; height < countActiveCells; height++)
            {
                // Scatter and bonus badges are counted over the whole visible grid, independent of
                // the paylines.
                for (int width = 0; width < wheels.Length; width++)
                {
                    if (winTable[width, height].badgeType == BadgeType.scatter)
                    {
                        scater++;
                    }

                    if (winTable[width, height].badgeType == BadgeType.bonus)
                    {
                        bonus++;
                    }
                }
            }


            // Popups for five of a kind, bonus, big win and scatter can all be raised for one
            // spin; each receives a callback that sets a lighting state on the module for 3
            // seconds.
            if (workHeavyWin)
            {
                PopupSystem.Show_5OfKind(tsmRouletteFX, () =>
                {
                    parent.SetLightingState(RouletteLightingState.fiveOfKind, 3f);
                });
            }

            // Three or more bonus badges add betPerLine * 5 * (bonus - 2) to this spin; for
            // example, 3 badges at a bet of 10 add 50.
            if(bonus >= 3)
            {
                int bonusWin = betPerLine * bonusKoef * (bonus - 2);
                cycleWin += bonusWin;

                PopupSystem.Show_Bonus(tsmRouletteFX, bonusWin, betPerLine, bonusKoef * (bonus - 2), () =>
                {
                    parent.SetLightingState(RouletteLightingState.bonus, 3f);
                });
            }

            // The big win threshold is four times the spin's total stake: with 10 per line on 9
            // lines, a win of 360 or more qualifies. It is checked after the bonus is added.
            if (cycleWin >= betPerLine * lines * 4)
            {
                Debug.LogFormat("Show_BigWin: incomeBet: {0}   incomeBet * 4: {1}   total: {2}", betPerLine * lines, betPerLine * lines * 4, cycleWin);

                PopupSystem.Show_BigWin(tsmRouletteFX, () =>
                {
                    parent.SetLightingState(RouletteLightingState.bigWin, 3f);
                });
            }

            // Three or more scatters award free spins: 7 plus 2 per scatter above three when none
            // are pending, otherwise 3 plus 2 per extra. Four scatters outside free spins give 9;
            // during free spins they give 5.
            if (scater >= 3)
            {
                int spins = 0;
                if (freeSpins == 0)
                {
                    spins = 7 + (scater - 3) * 2;
                }
                else
                {
                    spins = 3 + (scater - 3) * 2;
                }
                freeSpins += spins;

                PopupSystem.Show_Scater(tsmRouletteFX, spins, () =>
                {
                    parent.SetLightingState(RouletteLightingState.scater, 3f);
                });
            }

            Debug.LogFormat("WIN: {0}   {1}    {2}", cycleWin, scater, bonus);

            // onWinCombinationShow is a plain event with no default handler, hence the null check.
            if (lstWinBadges.Count > 0)
            {
                if (onWinCombinationShow != null)
                {
                    onWinCombinationShow(lstWinBadges);
                }
            }


            // When a popup is up, finishing the spin waits for PopupSystem.onDone; otherwise it
            // finishes at once.
            if (PopupSystem.isShowing)
            {
                PopupSystem.onDone += EndSpinBehavior;
            }
            else
            {
                EndSpinBehavior();
            }

            return;
        }

        /// <summary>
        /// Finishes one spin. While free spins remain, it spends one, reports the running totalWin
        /// if this spin won, and starts the next spin through onStartRouletteSpin without charging
        /// a bet. With none left, it ends the session: it resets isSpin and betPerLine, pays
        /// totalWin through onTotalWinAction, clears it, and lets autospin schedule the next paid
        /// spin.
        /// </summary>
        void EndSpinBehavior()
        {
            print("===============>EndSpinBehavior");
            // Example: a spin that wins 45 and leaves freeSpins at 1 adds 45, drops the count to 0
            // and runs one more spin; when that spin wins 90, the else branch pays 135 in one go.
            totalWin += cycleWin;

            if (freeSpins > 0)
            {
                freeSpins--;

                if (onFreeSpinsInfoUpdate != null)
                {
                    onFreeSpinsInfoUpdate(freeSpins);
                }

                if (cycleWin > 0)
                {
                    if (onCycleWinAction != null)    // опросить всех подписчиков
                    {
                        onCycleWinAction(totalWin);
                    }
                }

                if (onStartRouletteSpin != null)
                {
                    onStartRouletteSpin();
                }
            }
            else
            {
                isSpin = false;
                betPerLine = 0;
                BtnSpin_UpdateVisual();
                if (onTotalWinAction != null)    // опросить всех подписчиков
                {
                    onTotalWinAction(totalWin);
                }
                totalWin = 0;

                if (onRouletteStop != null)
                {
                    onRouletteStop();
                }


                // продолжаем автоспин если он ещё активен
                if (autoSpinEnabled)
                {
                    // parent.StartAutoSpin delays the next paid spin by 2.2 seconds.
                    parent.StartAutoSpin();
                }
            }
        }

        /// <summary>
        /// Draws a preview of one payline with one point per wheel. Each point takes x from the
        /// wheel's start position and y from activeCellYpos for that payline's row, both nudged by
        /// a random offset of up to 20 units, so lines sharing cells do not lie exactly on top of
        /// each other. Indexes at or past Rules.linesCount are rejected with an error.
        /// </summary>
        public void DrawLine(int index)
        {
            if (index >= Rules.linesCount)
            {
                Debug.LogErrorFormat("Line by index {0} is not exist.", index);
                return;
            }
            Vector3[] dotsForVisual = new Vector3[wheels.Length];

            for (int w = 0; w < wheels.Length; w++)
            {
                dotsForVisual[w].Set(wheels[w].startPosition.localPosition.x + UnityEngine.Random.Range(-1f, 1f) * 20f, activeCellYpos[Rules.lines[index][w]] + UnityEngine.Random.Range(-1f, 1f) * 20f, 0f);
            }

            string s = string.Empty;
            foreach (Vector3 v in dotsForVisual)
            {
                s += v + "\n";
            }
            print(s);

            DoDrawLineByPoints(dotsForVisual);
        }

        /// <summary>
        /// Creates a LineRenderer from prefDrawingLine under the first wheel's parent, whose local
        /// coordinates the points use. It gives the line a random colour of moderate saturation and
        /// keeps it in lstDrawedLines for later hiding or clearing.
        /// </summary>
        private void DoDrawLineByPoints(Vector3[] linePoints)
        {
            LineRenderer lr = GameObject.Instantiate(prefDrawingLine).GetComponent<LineRenderer>();

            lr.transform.SetParent(wheels[0].startPosition.transform.parent, false);
            lr.transform.localPosition = Vector3.zero;

            lr.SetVertexCount(linePoints.Length);
            lr.SetPositions(linePoints);

            Color c = UnityEngine.Random.ColorHSV(0f, 1f, 0.25f, 0.75f, 0.5f, 1f);
            lr.SetColors(c, c);

            lstDrawedLines.Add(lr.gameObject);
        }

        /// <summary>
        /// Destroys every drawn payline object and empties the list; IncreaseLines calls this when
        /// the line count wraps back to one.
        /// </summary>
        public void ClearAllLines()
        {
            print("CLEAR ALL LINES!");

            foreach (GameObject go in lstDrawedLines)
            {
                GameObject.Destroy(go);
            }
            lstDrawedLines.Clear();
        }

        /// <summary>
        /// Shows or hides the drawn paylines without destroying them.
        /// </summary>
        public void SetLinesVisible(bool value)
        {
            foreach (GameObject go in lstDrawedLines)
            {
                go.SetActive(value);
            }
        }

        /// <summary>
        /// One reel column: a list of badges ordered bottom to top, whose order is rotated as they
        /// scroll, plus a state that CalculateWin reads to know when every wheel has stopped.
        /// </summary>
        [System.Serializable]
        public class Wheel
        {
            public enum WheelState
            {
                stop,
                increaseSpeed,
                fullSpeed,
                decreaseSpeed,
                braking
            }

            /// <summary>
            /// RiseSpeed moves the state through increaseSpeed, fullSpeed, decreaseSpeed and
            /// braking, and SpinWheel sets stop once the badges are snapped in place.
            /// </summary>
            public WheelState state;

            /// <summary>
            /// Shared by all wheels and set in Roulette.Initialize before InitializeElements, which
            /// needs it for layout values and sprites.
            /// </summary>
            public static Roulette rouleteParent;

            /// <summary>
            /// Позиция первого активного элемента (снизу)
            /// </summary>
            [Header("Позиция первого активного элемента (снизу)")]
            public RectTransform startPosition;
            /// <summary>
            /// The list index equals the cell slot: index firstActiveIndex is the bottom visible
            /// row. SpinWheel rotates the list as badges scroll past, so a given Badge object
            /// changes index over time.
            /// </summary>
            public List<Badge> lstBadges;

            /// <summary>
            /// Downward movement in UI units per SpinWheel tick.
            /// </summary>
            public float speed;
            public int index { get; set; }

            /// <summary>
            /// Creates countCellsInRow badge instances from the prefab only when the list is null
            /// or empty; later calls reuse them. Every call resets the speed and state, rolls a
            /// fresh random type and sprite for each cell and snaps it to its slot.
            /// </summary>
            public void InitializeElements()
            {
                speed = 0f;
                state = WheelState.stop;

                if (lstBadges == null || lstBadges.Count == 0)
                {
                    lstBadges = new List<Badge>();
                    RectTransform rt = null;

                    for (int i = 0; i < rouleteParent.countCellsInRow; i++)
                    {
                        rt = GameObject.Instantiate<RectTransform>(rouleteParent.prefBadge);
                        rt.SetParent(startPosition, false);
                        lstBadges.Add(new Badge(rt, BadgeType.simple));
                    }
                }

                for (int i = 0; i < rouleteParent.countCellsInRow; i++)
                {
                    GenerateBadgeAtIndex(i);
                    SetImgPositionByIndex(i, 0f);
                }
            }

            /// <summary>
            /// Устанавливает позицию картинки по списку
            /// </summary>
            public void SetImgPositionByIndex(int index, float offset = 0f)
            {
                // Positions a badge by its slot: y = (index - firstActiveIndex) * (spaceBetween +
                // heightPic) + offset. With firstActiveIndex 1 and a step of 110, index 0 sits at
                // -110, index 1 at 0 and index 3 at 220. Out-of-range indexes only log an error.
                if (lstBadges == null || index < 0 || index >= lstBadges.Count)
                {
                    Debug.LogError("SetImgPositionByIndex: index = " + index + " not exist.");
                    return;
                }

                float posY = (index - rouleteParent.firstActiveIndex) * (rouleteParent.spaceBetween + rouleteParent.heightPic) + offset;
                lstBadges[index].rectTransform.anchoredPosition = new Vector2(0f, posY);
            }

            /// <summary>
            /// Rolls a badge type using this wheel's probabilities and gives the cell a random
            /// sprite of that type.
            /// </summary>
            public void GenerateBadgeAtIndex(int badgeIndex)
            {
                BadgeType bType = Rules.GenerateBadgeTypeForWheel(index);
                lstBadges[badgeIndex].badgeType = bType;
                lstBadges[badgeIndex].img.sprite = rouleteParent.GetSpriteForBadgeType(bType);
            }

        }

        /// <summary>
        /// Pairs a cell's RectTransform and Image with its current type; the Image is looked up
        /// once in the constructor and reused as the sprite changes.
        /// </summary>
        public class Badge
        {
            public RectTransform rectTransform;
            public Image img;
            public BadgeType badgeType;

            public Badge()
            {
                rectTransform = null;
                img = null;
                badgeType = BadgeType.simple;
            }

            /// <summary>
            /// Logs an error instead of throwing when the transform or its Image is missing,
            /// leaving img null.
            /// </summary>
            public Badge(RectTransform rectTransform, BadgeType dadgeType)
            {
                img = null;

                this.rectTransform = rectTransform;
                if (this.rectTransform == null)
                {
                    Debug.LogErrorFormat("{0}: RectTransform component cannot be empty!", typeof(Badge).Name);
                }
                else
                {
                    img = rectTransform.GetComponent<Image>();
                }

                badgeType = dadgeType;

                if (img == null)
                {
                    Debug.LogErrorFormat("{0}: Image component missing!", typeof(Badge).Name);
                }
            }

            /// <summary>
            /// Возвращает идентификационный номер картинки, прикреплённой к данному значку.  
            /// </summary>
            public int uniqueId
            {
                // Identity used for matching in CalculateWin: the instance id of the current
                // Sprite object, so badges match when they show the same sprite. Returns -2 when
                // there is no image or sprite, which never equals the -1 used for a run without a
                // picture.
                get
                {
                    if (!img || !img.sprite)
                    {
                        Debug.LogError("uniqueId value is incorrect!");
                        return -2;
                    }
                    return img.sprite.GetInstanceID();
                }
            }

            /// <summary>
            /// Compares two badges by sprite instance id as uniqueId does, but returns false with
            /// an error log if either side lacks an image or sprite.
            /// </summary>
            public static bool CompareId(Badge b1, Badge b2)
            {
                if (b1 == null || !b1.img || !b1.img.sprite || b2 == null || !b2.img || !b2.img.sprite)
                {
                    Debug.LogError("One from comparable value is incorrect!");
                    return false;
                }
                return b1.img.sprite.GetInstanceID() == b2.img.sprite.GetInstanceID();
            }
        }

        /// <summary>
        /// Класс, хранящий для колонки информацию о том, на какое значение у какого типа значка есть трафареты
        /// </summary>
        public static class Rules
        {
            // выигрышные комбинации вертикальных линий (равно их количеству)
            // в каждом списке лежат номера ячеек для каждого элемента колеса (начиная с 0)
            public static List<Dictionary<BadgeType, float>> wheelProbabilityRules;        // <<  для списка колёс хранится список вероятностей для типов значков

            /// <summary>
            /// Static payline, payout and badge probability tables shared by every Roulette;
            /// probabilityMax holds each wheel's sum of weights, so one random draw can be mapped
            /// onto the cumulative weights.
            /// </summary>
            static List<float> probabilityMax;                                  // <<<< для списка колёс тут хранение суммы колёс по типам.

            /// <summary>
            /// Each payline lists the row used in each of the five columns, where row 0 is the
            /// bottom visible row.
            /// </summary>
            public static List<int[]> lines;
            public static int linesCount;

            /// <summary>
            /// Indexed by run length 0 to 5; badgeTypeKoef scales it per badge type, and types left
            /// at 0 (scatter and bonus) never pay on a line.
            /// </summary>
            public static List<float> collectionBonuses;
            public static Dictionary<BadgeType, float> badgeTypeKoef;

            public static bool isInitialized = false;

            public static void Initialize()
            {
                // ======== Линии

                lines = new List<int[]>();
                // The first three lines are straight: row 1 is the middle, row 2 the top and row 0
                // the bottom; the rest bend. The number of lines also sets the payout scale below.
                lines.Add(new int[] { 1, 1, 1, 1, 1 });
                lines.Add(new int[] { 2, 2, 2, 2, 2 });
                lines.Add(new int[] { 0, 0, 0, 0, 0 });
                lines.Add(new int[] { 2, 1, 0, 1, 2 });
                lines.Add(new int[] { 0, 1, 2, 1, 0 });
                lines.Add(new int[] { 2, 2, 1, 2, 2 });
                lines.Add(new int[] { 0, 0, 1, 0, 0 });
                lines.Add(new int[] { 1, 0, 0, 0, 1 });
                lines.Add(new int[] { 1, 2, 2, 2, 1 });

                linesCount = lines.Count;

                // ====== Бонусы комбинаций

                collectionBonuses = new List<float>();
                // Runs of 0 to 2 pay nothing; runs of 3, 4 and 5 pay 0.5, 1 and 2 times the line
                // count, so with 9 lines a run of three returns 4.5 times the line stake.
                collectionBonuses.Add(0f);
                collectionBonuses.Add(0f);
                collectionBonuses.Add(0f);

                collectionBonuses.Add(0.5f * linesCount);
                collectionBonuses.Add(1f * linesCount);
                collectionBonuses.Add(2f * linesCount);

                badgeTypeKoef = new Dictionary<BadgeType, float>();
                // Every type starts at 0, so the dictionary lookup in CalculateCollectionWin never
                // misses; only simple, good and wild get a non-zero factor.
                foreach (var item in Enum.GetValues(typeof(BadgeType)))
                {
                    badgeTypeKoef.Add((BadgeType)item, 0f);
                }
                badgeTypeKoef[BadgeType.simple] = 1f;
                badgeTypeKoef[BadgeType.good] = 1.15f;
                badgeTypeKoef[BadgeType.wild] = 5f;


                // =========== Трафареты выпадения значков по колёсам ============ //

                wheelProbabilityRules = new List<Dictionary<BadgeType, float>>();
                // Weights are relative per wheel: wheel 0 sums to 2.85, so a simple badge comes up
                // with chance 1.3 / 2.85, about 46 percent. Scatters get weight only on wheels 0
                // to 2.
                probabilityMax = new List<float>();

                AddWheelRule(0, BadgeType.simple,   1.3f);
                AddWheelRule(0, BadgeType.good,     1.1f);
                AddWheelRule(0, BadgeType.scatter,  0.3f);
                AddWheelRule(0, BadgeType.wild,     0.15f);

                AddWheelRule(1, BadgeType.simple, 1.1f);
                AddWheelRule(1, BadgeType.good,   1f);
                AddWheelRule(1, BadgeType.scatter,0.3f);
                AddWheelRule(1, BadgeType.wild,   0.2f);

                AddWheelRule(2, BadgeType.simple,   1f);
                AddWheelRule(2, BadgeType.good,     1.1f);
                AddWheelRule(2, BadgeType.scatter,  0.2f);
                AddWheelRule(2, BadgeType.wild,     0.1f);

                AddWheelRule(3, BadgeType.simple,   1f);
                AddWheelRule(3, BadgeType.good,     1.4f);
                AddWheelRule(3, BadgeType.wild,     0.3f);

                AddWheelRule(4, BadgeType.simple,   1.1f);
                AddWheelRule(4, BadgeType.good, 1.1f);
                AddWheelRule(4, BadgeType.wild,  0.3f);

                isInitialized = true;
            }

            /// <summary>
            /// Appends a weight to a wheel's table, growing the lists when the wheel is new; the
            /// calls above add wheels in order 0, 1, 2 and so on, so each growth adds one entry.
            /// Adding the same type twice to one wheel throws, because Dictionary.Add rejects
            /// duplicate keys.
            /// </summary>
            private static void AddWheelRule(int wheelIndex, BadgeType badgeType, float probability)
            {
                if (wheelProbabilityRules.Count < wheelIndex + 1)
                {
                    for (int i = 0; i < wheelIndex + 1 - wheelProbabilityRules.Count; i++)
                    {
                        wheelProbabilityRules.Add(new Dictionary<BadgeType, float>());
                        probabilityMax.Add(0f);
                    }
                }

                wheelProbabilityRules[wheelIndex].Add(badgeType, probability);
                probabilityMax[wheelIndex] += probability;
            }


            // высчитывает выигрышь для заданного типа значка и количества значков
            public static int CalculateCollectionWin(int betPerLine, int collectionCount, BadgeType badgeType)
            {
                // Runs of six or more are past the table and pay 0. Example: bet 10 and a run of 4
                // simple badges on 9 lines give RoundToInt(10 * 9 * 1) = 90.
                if (collectionCount >= collectionBonuses.Count)
                {
                    return 0;
                }

                return Mathf.RoundToInt(betPerLine * collectionBonuses[collectionCount] * badgeTypeKoef[badgeType]);
            }

            /// <summary>
            /// Weighted draw: a random value in [0, sum] is compared with the running total of
            /// weights in the dictionary's enumeration order. For wheel 0, a roll of 2.5 passes 1.3
            /// and 2.4 and stops at 2.7, giving scatter. If no entry is selected the result stays
            /// simple; wheelIndex must be 0 to 4.
            /// </summary>
            public static BadgeType GenerateBadgeTypeForWheel(int wheelIndex)
            {
                BadgeType bType = BadgeType.simple;

                float rnd = UnityEngine.Random.Range(0f, probabilityMax[wheelIndex]);
                float value = 0f;
                foreach (var item in wheelProbabilityRules[wheelIndex])
                {
                    value += item.Value;
                    if (rnd <= value && item.Value != 0f)
                    {
                        bType = item.Key;
                        break;
                    }
                }

                return bType;
            }

        }

        /// <summary>
        /// A run's fixed picture id and badge type; an id of -1 means the run holds only wilds so
        /// far.
        /// </summary>
        public struct BadgeCollection
        {
            public int id;
            public BadgeType type;

            public BadgeCollection(int id, BadgeType type)
            {
                this.id = id;
                this.type = type;
            }
        }

        public enum BadgeType
        {
            simple,
            good,
            wild,
            scatter,
            bonus
        }

        public enum BetType
        {
            BetForAll,
            BetPerLine
        }

        /// <summary>
        /// Raised from CalculateWin with each paying run's badges; the outer module subscribes for
        /// the current session and unsubscribes when leaving for the lobby.
        /// </summary>
        public event System.Action<List<Badge[]>> onWinCombinationShow;
    }

    /// <summary>
    /// Lighting mood for the roulette lamps; SetLightingState maps each value to one lighting
    /// program id.
    /// </summary>
    private enum RouletteLightingState
    {
        idle,
        roulette,
        bigWin,
        scater,
        bonus,
        fiveOfKind,
        simpleWin
    }

    public GameObject pnlConfig;

    /// <summary>
    /// Shop prefab instantiated on demand by BtnShop_Click; shop holds the live instance or null.
    /// </summary>
    public Shop prefShop; 

    Shop shop;

    #region Account & UI

    /// <summary>
    /// Self-contained bet and balance model: it wraps a bet index within its list, keeps the bet
    /// within the balance, and notifies through onMoneyUpdate and onBetUpdate.
    /// </summary>
    [System.Serializable]
    class Account
    {
        int money_;
        List<int> lstBets;
        int curBetIndex;
        int totalBet_;
        int bet_;
        int lines;

        Roulette.BetType betType;

        public event System.Action onMoneyUpdate;
        public event System.Action onBetUpdate;

        public Account()
        {
            lstBets = new List<int>();
            lstBets.Add(50);
            lstBets.Add(100);
            lstBets.Add(200);
            lstBets.Add(500);
            lstBets.Add(1000);
            lstBets.Add(2000);
            lstBets.Add(5000);
            lstBets.Add(10000);
            lstBets.Add(20000);
            lstBets.Add(50000);
            lstBets.Add(100000);
            lstBets.Add(200000);
            lstBets.Add(500000);
            lstBets.Add(1000000);
        }

        public int money
        {
            get
            {
                return money_;
            }
            set
            {
                // Listeners fire only when the value actually changes.
                bool unchanged = money_ == value;
                money_ = value;
                if (!unchanged)
                {
                    if (onMoneyUpdate != null)
                    {
                        onMoneyUpdate();
                    }
                }
            }
        }

        public int totalBet
        {
            get
            {
                return totalBet_;
            }
        }

        public int bet
        {
            get
            {
                return bet_;
            }
        }

        public void SetBetType(Roulette.BetType betType)
        {
            this.betType = betType;
        }
        
        /// <summary>
        /// изменяет ставку и перепроверяет, что она всё ещё в пределах баланса.
        /// </summary>
        public void NextBet(int direction)
        {
            // Moves the bet index by direction, wrapping from the first entry to the last and
            // back, then checks the new bet against the balance.
            curBetIndex += direction;
            if (curBetIndex < 0)
            {
                curBetIndex = lstBets.Count - 1;
            }
            if (curBetIndex >= lstBets.Count)
            {
                curBetIndex = 0;
            }

            CheckBet(direction);
        }

        /// <summary>
        /// проверяет, что ставка ещё в пределах баланса
        /// </summary>
        private void CheckBet(int direction)
        {
            // If the chosen bet exceeds the balance and even the smallest bet is unaffordable, it
            // falls back to index 0 anyway. Otherwise it keeps stepping in the same direction
            // until it finds an affordable entry; for a direction of 1 or -1 this ends, because
            // the smallest entry is affordable in that branch.
            if (lstBets[curBetIndex] > money)
            {
                if (money < lstBets[0])
                {
                    curBetIndex = 0;
                    bet_ = lstBets[curBetIndex];
                    if (onBetUpdate != null)
                    {
                        onBetUpdate();
                    }
                }
                else
                {
                    NextBet(direction);
                }
            }
            else
            {
                // For an affordable bet, totalBet is the bet itself or the bet times lines,
                // depending on betType.
                bet_ = lstBets[curBetIndex];
                switch (betType)
                {
                    case Roulette.BetType.BetForAll:
                        totalBet_ = bet_;
                        break;
                    case Roulette.BetType.BetPerLine:
                        totalBet_ = bet_ * lines;
                        break;
                }

                if (onBetUpdate != null)
                {
                    onBetUpdate();
                }
            }
        }
    }

    /// <summary>
    /// Every text in txtMoneyOut shows the balance and is refreshed by the money setter.
    /// </summary>
    [Header("Все текстовые поля, которые отображают деньги")]
    public Text[] txtMoneyOut;
    [Header("Текстовые поля, которые отображают ставку")]
    public Text txtBetOut;
    [Header("Текстовые поля, которые отображают общую ставку")]
    public Text txtTotalBetOut;
    [Header("Текстовые поля, которые отображают используемые линии")]
    public Text txtLines;
    [Header("Текстовые поля, в которых отображается текущий выигрыш")]
    public Text txtWin;

    [System.Serializable]
    class UI
    {
        [Header("Все текстовые поля, которые отображают деньги")]
        public Text[] txtMoneyOut;
        [Header("Текстовые поля, которые отображают ставку")]
        public Text txtBetOut;
        [Header("Текстовые поля, которые отображают общую ставку")]
        public Text txtTotalBetOut;
        [Header("Текстовые поля, которые отображают используемые линии")]
        public Text txtLines;
    }

    /// <summary>
    /// Backing value of money; OnQuit_SaveMoney writes it directly.
    /// </summary>
    int money_;

    /// <summary>
    /// Bet ladder selected by curBetIndex; dicMaxBetPerLevel maps a level to the highest index
    /// allowed from that level on. Level 1 allows index 4 (25) and level 10 allows index 8 (500).
    /// </summary>
    List<int> lstBets = new List<int>() { 1, 2, 5, 10, 25, 50, 100, 250, 500, 1000, 2500, 5000, 10000, 25000, 50000 };
    Dictionary<int, int> dicMaxBetPerLevel = new Dictionary<int, int>()
    {
        { 1, 4 },
        { 2, 5 },
        { 4, 6 },
        { 7, 7 },
        { 10, 8 },
        { 12, 9 },
        { 15, 10 },
        { 17, 11 },
        { 19, 12 },
        { 25, 13 },
        { 30, 14 }
    };
    /// <summary>
    /// Highest bet index currently allowed; NextBet wraps to 0 past it.
    /// </summary>
    int curMaxBet;
    int curBetIndex;

    int totalBet;
    int bet;
    int lines;

    /// <summary>
    /// The setter refreshes every money text on each assignment, even with the same value, but adds
    /// the pulse effect only on a change, so money += 0 redraws the balance quietly.
    /// </summary>
    int money
    {
        get
        {
            return money_;
        }
        set
        {
            bool unchanged = money_ == value;
            money_ = value;

            string moneyString = money_.ToMoneyFormat();

            foreach (var item in txtMoneyOut)
            {
                item.text = moneyString;

                if (!unchanged)
                {
                    item.gameObject.AddComponent<PulsSizeUp>();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Constants for the rewarded ad, the starting balance and the timed bonus: 50 per pickup and
    /// 150 on every fifth. scaleAmountStep is 0.2, the share of the bonus bar that each pickup step
    /// covers.
    /// </summary>
    const int REWARD_AD = 250;
    const int moneyStart = 1000;
    const int timeBonusStep = 5000;
    const int standartBonus = 50;
    const int megaBonus = 150;
    const int bonusSteps = 5;
    const float scaleAmountStep = 1f / bonusSteps;

    [Header("обработка бонусного таймера")]
    DateTime dtLastWithdrawing;
    TimeSpan dtBonusInterval = new TimeSpan(4, 0, 0);
    public Text txtBonusLastTime;
    public Image imgBonusBar;
    /// <summary>
    /// Pickups made in the current cycle of five, from 0 to 4; stored in PlayerPrefs.
    /// </summary>
    int lastGetheredBonusStep;
    public Button btnGetBonus;
    public Sprite[] sBtnGetBonusImg;

    /// <summary>
    /// goBonus[0] is shown while waiting, and goBonus[1] when a bonus can be collected.
    /// </summary>
    public GameObject[] goBonus;
    public Transform tsmBonusInfo;


    public string rouletteLampsGroupName = "LRouletteLight";
    public string LobbyMovingLampsGroupName = "LMovingLight";
    /// <summary>
    /// Program currently assigned to the roulette lamp group; OnCloseCurrentRouletteSession stops
    /// it when leaving.
    /// </summary>
    string rlp_current = string.Empty;                          // текущая активная программа лампочек

    const string lblp_MovingLights = "lblp_MovingLights";

    #region rouletteLig
    const string rlp_RND = "rlp_RND";
    const string rlp_2ColToCycle = "rlp_2ColToCycle";
    const string rlp_2ColDownUp = "rlp_2ColDownUp";
    const string rlp_2ColDown = "rlp_2ColDown";
    const string rlp_StepFlash = "rlp_StepFlash";
    const string rlp_AllBright = "rlp_AllBright";
    #endregion

    /// <summary>
    /// Declares the modules this one depends on; the requiredModule lookups below rely on them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        lstRequiredModuls.Add(typeof(MMenu));
        lstRequiredModuls.Add(typeof(MScreensSwitcher));
        lstRequiredModuls.Add(typeof(MAdController));
        lstRequiredModuls.Add(typeof(MLighting));
        lstRequiredModuls.Add(typeof(MVisualEffector));
        lstRequiredModuls.Add(typeof(MExperience));
    }

    /// <summary>
    /// Turns off the screen switcher's default start and back handling, since this module switches
    /// screens itself in the loading coroutines and OnBtnBack_Click, then fires onLaunchModule.
    /// </summary>
    public override void LaunchModule()
    {
        requiredModule<MScreensSwitcher>().isDefaultBehavior_OnStart = false;
        requiredModule<MScreensSwitcher>().isDefaultBehavior_OnBack = false;

        onLaunchModule();
    }

    /// <summary>
    /// Lobby-side launch: hides the lobby button, runs the moving-light program on the lobby lamp
    /// group, creates the loading light program, hides the config panel and shows the loading
    /// screen through LoadingLobby.
    /// </summary>
    void OnLaunchModule()
    {
        parameters.btnLobby.gameObject.SetActive(false);
        requiredModule<MLighting>().CreateProgram_LightOn(lblp_MovingLights);
        requiredModule<MLighting>().Program_SetToGroup(LobbyMovingLampsGroupName, lblp_MovingLights, true);
        requiredModule<MLighting>().CreateProgram_2Col_ToCycle(parameters.loadingLightProgrammID, 0.25f, 0.5f);
        pnlConfig.SetActive(false);

        StartCoroutine("LoadingLobby");
    }

    /// <summary>
    /// Sends an analytics event carrying the money value at the moment it runs.
    /// </summary>
    void OnPlayerDataLoading()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("money", money);
        Analytics.CustomEvent("OnGameExit", data);
    }

    /// <summary>
    /// Runs the quit handlers that write money, bonus state, experience and sound data to
    /// PlayerPrefs, flushes them with Save, and only then clears everything if ClearData is set.
    /// </summary>
    void OnDestroy()
    {
        onQuit();
        PlayerPrefs.Save();

        if (ClearData)
        {
            PlayerPrefs.DeleteAll();
        }

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("money", money);
        Analytics.CustomEvent("OnGameExit", data);
        Debug.Log("Module " + Name + ": OnDestroy Completed!", gameObject);
    }

    /// <summary>
    /// Wires everything after the base initialization. Subscription order defines call order; on
    /// launch: analytics, money and bonus loading, lobby setup, roulette callbacks, experience
    /// restore, then sound. exp.OnInitialization comes after onLaunchModule_money, so its level
    /// event reaches SetMaxBetByLevel. On back to lobby, the roulette session is closed before the
    /// screen changes.
    /// </summary>
    protected override bool Initialization()
    {
        bool result = base.Initialization();

        if (result)
        {
            requiredModule<MScreensSwitcher>().onScreen_Change += ScreenSwiched;
            requiredModule<MMenu>().onBtnBack_Click += OnBtnBack_Click;
        }

        mEffector = requiredModule<MVisualEffector>();
        exp = new Experiense(requiredModule<MExperience>(), parameters);
        mngrVisualEffects = new VisualEffectsManager(requiredModule<MVisualEffector>(), parameters);

        onLaunchModule += OnPlayerDataLoading;
        onLaunchModule += onLaunchModule_money;

        onLaunchModule += OnLaunchModule;
        onLaunchModule += onLaunchModule_roulette;
        onLaunchModule += exp.OnInitialization;

        onLaunchModule += SoundManager.inst.LoadData;

        onLoadingScreenShow += OnLoadingScreenShow;
        onLoadingScreenShow += OnLoadingScreenShow_roulette;

        onBackToLobby += OnCloseCurrentRouletteSession;
        onBackToLobby += OnBackToLobby;

        onQuit += OnQuit_SaveMoney;
        onQuit += exp.OnQuit_SaveExperience;

        onQuit += SoundManager.inst.SaveData;

        return result;
    }
    
    /// <summary>
    /// Handles back in priority order: close an open shop, else close the config panel, else go
    /// back to the lobby from the roulette screen; in the lobby it does nothing.
    /// </summary>
    public void OnBtnBack_Click()
    {
        if (shop != null)
        {
            Destroy(shop.gameObject);
            shop = null;

        }
        else if(pnlConfig.activeInHierarchy)
        {
            pnlConfig.SetActive(false);
        }
        else
        {
            print("бэк от модуля игры!");
            if (requiredModule<MScreensSwitcher>().currentScreen == screenRoulete)
            {
                onBackToLobby();
            }
        }
        
    }


    /// <summary>
    /// Stops the music and turns off popup cash flow when the roulette screen appears; starts the
    /// main music when the lobby appears.
    /// </summary>
    private void ScreenSwiched(MScreensSwitcher.ScreenSet screen)
    {
        if (screenRoulete && screen.gameObject == screenRoulete)
        {
            SoundManager.inst.Music_Stop();
            PopupSystem.SetCashFlow(false);
        }

        if (screenLobby && screen.gameObject == screenLobby)
        {
            SoundManager.inst.Music_Main_Play();
        }
    }

    /// <summary>
    /// Ignored while a game set is already launching or running.
    /// </summary>
    public void BtnChoiseGameinLobby_Click(int gameID)
    {
        if (!bGamesetLaunched)
        {
            LaunchGameInLobbyByID(gameID);
        }
    }


    /// <summary>
    /// Hands the chosen game set to the roulette through onGamesetLaunch, then plays the button's
    /// launch effect and starts loading the game when the effect finishes. id indexes both gamesets
    /// and btnLaunchGame.
    /// </summary>
    void LaunchGameInLobbyByID(int id)
    {
        onGamesetLaunch(parameters.gamesets[id]);
        int effectId = mEffector.AddEffect(parameters.btnLaunchGame[id], parameters.launchGamesetAnimationEffect);
        mEffector.AddCallbackToEffect(effectId, OnStartRouletteGame);
        bGamesetLaunched = true;
    }

    public void OnStartRouletteGame()
    {
        StartCoroutine("LoadingGame");
    }

    /// <summary>
    /// Shows the loading screen and waits 2 seconds, initializes the roulette behind it through
    /// onLoadingScreenShow, waits 1 more second, then switches to the roulette screen.
    /// </summary>
    IEnumerator LoadingGame()
    {
        requiredModule<MLighting>().Program_SetToGroup(parameters.loadingLightGroupName, parameters.loadingLightProgrammID, true);
        requiredModule<MScreensSwitcher>().SetScreen(screenLoad);

        yield return new WaitForSeconds(2f);

        onLoadingScreenShow();

        yield return new WaitForSeconds(1f);

        requiredModule<MLighting>().Program_Stop(parameters.loadingLightProgrammID);
        requiredModule<MScreensSwitcher>().SetScreen(screenRoulete);
    }

    /// <summary>
    /// Lobby loading lasts a random 2 to 6 seconds.
    /// </summary>
    IEnumerator LoadingLobby()
    {
        requiredModule<MScreensSwitcher>().SetScreen(screenLoad);
        requiredModule<MLighting>().Program_SetToGroup(parameters.loadingLightGroupName, parameters.loadingLightProgrammID, true);

        yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 6f));

        requiredModule<MLighting>().Program_Stop(parameters.loadingLightProgrammID);
        requiredModule<MScreensSwitcher>().SetScreen(screenLobby);
    }

    /// <summary>
    /// On entering a game, the lobby button appears and the effects camera is turned off;
    /// OnBackToLobby reverses both.
    /// </summary>
    void OnLoadingScreenShow()
    {
        parameters.btnLobby.gameObject.SetActive(true);
        parameters.goCameraFX.SetActive(false);
    }

    void OnBackToLobby()
    {
        parameters.btnLobby.gameObject.SetActive(false);
        parameters.goCameraFX.SetActive(true);
        requiredModule<MScreensSwitcher>().SetScreen(screenLobby);
        bGamesetLaunched = false;
    }

    public void BtnConfig_Click()
    {
        pnlConfig.SetActive(true);
    }

    /// <summary>
    /// Opens the shop under the lobby's parent; if one is already open, it is destroyed and opened
    /// again.
    /// </summary>
    public void BtnShop_Click()
    {
        if (shop == null)
        {
            shop = Instantiate<Shop>(prefShop);
            // The shop receives the ad request and the back handler as its actions.
            shop.SetActions(RequestRewardAD, OnBtnBack_Click);
            shop.transform.SetParent(screenLobby.transform.parent, false);
        }
        else
        {
            Destroy(shop.gameObject);
            shop = null;
            BtnShop_Click();
        }
    }


    /// <summary>
    /// Counts rewarded ads watched during this process; it is static, so it is shared by all
    /// instances and not saved.
    /// </summary>
    static int AD_BONUS_REQUEST = 0;

    void RequestRewardAD()
    {
        requiredModule<MAdController>().ShowInterstitial(OnRewardSucces,MAdController.ADProvider.UnityAD);
    }

    /// <summary>
    /// Adds 250 coins, closes the shop and logs the running ad count.
    /// </summary>
    void OnRewardSucces()
    {
        AD_BONUS_REQUEST++;

        money += REWARD_AD;
        SoundManager.inst.Bonus_Click();
        Destroy(shop.gameObject);
        shop = null;

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("Money4AD count", AD_BONUS_REQUEST);
        Analytics.CustomEvent("OnRewardSucces", data);
    }


    /// <summary>
    /// Pumps onUpdate each frame; BonusTick is subscribed while the bonus is counting down.
    /// </summary>
    void Update()
    {
        onUpdate();
    }

    /// <summary>
    /// Launch-time money setup: subscribes bet limits to level events, schedules SetOptimumBet for
    /// each roulette load, restores the bonus step, last pickup time and balance (1000 if none was
    /// saved), and starts the bonus countdown.
    /// </summary>
    void onLaunchModule_money()
    {
        exp.onLevelUp += CheckNewLevelOnNewMaxBet;  // <<<<   подписка на событие повышения уровня   <<<
        exp.onSetLevel += SetMaxBetByLevel;  // <<<<   подписка на событие установки уровня   <<<
        onLoadingScreenShow += SetOptimumBet;
        lastGetheredBonusStep = PlayerPrefs.GetInt("lastGetheredBonusStep",0);
        // An unreadable saved time is replaced by a time one day ago, which is more than the
        // 4-hour interval, so the bonus is available at once.
        if (!DateTime.TryParse(PlayerPrefs.GetString("dtLastWithdrawing"), out dtLastWithdrawing))
        {
            Debug.LogError("Module " + Name + ": Cannot load dtLastWithdrawing", gameObject);
            dtLastWithdrawing = DateTime.Now.AddDays(-1);
        }
        else
        {
            Debug.LogWarning("Module " + Name + ": dtLastWithdrawing = " + dtLastWithdrawing, gameObject);
        }
        money = PlayerPrefs.GetInt("money",moneyStart);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("money", money);
        Analytics.CustomEvent("OnGameExit", data);
        onUpdate += BonusTick;

        HideBonusPrice();

        curBetIndex = 3;
    }

    /// <summary>
    /// Writes the bonus pickup time, bonus step and balance to PlayerPrefs; OnDestroy calls Save
    /// afterwards.
    /// </summary>
    void OnQuit_SaveMoney()
    {
        PlayerPrefs.SetString("dtLastWithdrawing", dtLastWithdrawing.ToString());
        PlayerPrefs.SetInt("lastGetheredBonusStep", lastGetheredBonusStep);
        PlayerPrefs.SetInt("money", money_);
    }
    
    /// <summary>
    /// Bet changes are refused during a spin; only a plain click sound plays.
    /// </summary>
    public void btnNextBet_Click()
    {
        if (!roulette.isSpin)
        {
            NextBet();
            SoundManager.inst.Bet_Click();
        }
        else
        {
            SoundManager.inst.Simple_Click();
        }
    }

    /// <summary>
    /// Steps to the next bet, wrapping to the smallest once past curMaxBet. With curMaxBet 5, the
    /// bets cycle 1, 2, 5, 10, 25, 50 and back to 1.
    /// </summary>
    public void NextBet()
    {
        curBetIndex++;
        if (curBetIndex < 0)
        {
            curBetIndex = lstBets.Count - 1;
        }
        if (curBetIndex > curMaxBet)
        {
            curBetIndex = 0;
        }

        CalculateBetAndShow();
        CalculateTotalBetAndShow();
    }

    /// <summary>
    /// Событие, срабатывающее при повышении уровня
    /// </summary>
    void CheckNewLevelOnNewMaxBet(int level)
    {
        // Raises curMaxBet when the new level is one of the dictionary's thresholds; other levels
        // keep the current limit.
        print("================= Повышение уровня: " + level);
        if (dicMaxBetPerLevel.ContainsKey(level))
        {
            curMaxBet = dicMaxBetPerLevel[level];
            SetMaxBetByLevel(level);
        }
    }


    void SetMaxBetByLevel(int level)
    {
        // Searches downward from level for the nearest threshold. Level 3 finds level 2 and allows
        // index 5; a level of 0 or below matches nothing and keeps the current limit.
        for (int i = level; i > 0; i--)
        {
            if (dicMaxBetPerLevel.ContainsKey(i))
            {
                curMaxBet = dicMaxBetPerLevel[i];
                break;
            }
        }
        
    }

    /// <summary>
    /// Устанавливает максимально возможную ставку для данного уровня.
    /// </summary>
    void SetMaxBet()
    {
        // Jumps to the highest bet the level allows.
        curBetIndex = curMaxBet;
        CalculateBetAndShow();
        CalculateTotalBetAndShow();
    }

    void SetOptimumBet()
    {
        // Starts each roulette session at index 2. It runs after OnLoadingScreenShow_roulette has
        // activated all lines, so with BetPerLine the total becomes 5 * 9 = 45.
        curBetIndex = 2;
        CalculateBetAndShow();
        CalculateTotalBetAndShow();
    }
    
    /// <summary>
    /// Выполняет расчёт ставки с учётом смещения текущей ставки.
    /// </summary>
    void CalculateBetAndShow()
    {
        // curBetIndex must lie within lstBets.
        bet = lstBets[curBetIndex];
        ShowBet();
    }

    /// <summary>
    /// Выполняет расчёт общей ставки с учётом смещения текущей ставки и используемых линий.
    /// </summary>
    void CalculateTotalBetAndShow()
    {
        // Total stake charged per spin: the bet alone under BetForAll, or the bet times the active
        // lines under BetPerLine.
        switch (roulette.betType)
        {
            case Roulette.BetType.BetForAll:
                totalBet = bet;
                break;
            case Roulette.BetType.BetPerLine:
                totalBet = bet * lines;
                break;
        }

        ShowTotalBet();
    }

    void ShowBet()
    {
        txtBetOut.text = bet.ToMoneyFormat();
        // Each bet change adds a pulse effect to the bet text.
        txtBetOut.gameObject.AddComponent<PulsSizeUp>().timeBack = 0.25f;
    }

    void ShowTotalBet()
    {
        if (txtTotalBetOut)
        {
            txtTotalBetOut.text = totalBet.ToMoneyFormat();
        }
    }

    /// <summary>
    /// Sets the active line count, wrapping to 1 once it would exceed the number of paylines, then
    /// updates the total bet, the roulette's line count and the label.
    /// </summary>
    void SetLines(int value)
    {
        if (value > Roulette.Rules.linesCount)
        {
            value = 1;
        }
        lines = value;
        CalculateTotalBetAndShow();

        roulette.SetLines(lines);

        if (txtLines)
        {
            txtLines.text = lines.ToString();
        }
    }

    public void IncreaseLines()
    {
        if (!roulette.isSpin)
        {
            SetLines(lines + 1);
            roulette.SetLinesVisible(true);
            if (lines == 1)
            {
                roulette.ClearAllLines();
            }

            roulette.DrawLine(lines - 1);
            SoundManager.inst.Bet_Click();
        }
        else
        {
            SoundManager.inst.Simple_Click();
        }
    }

    /// <summary>
    /// Per-frame bonus countdown. When the interval has elapsed, the bonus is offered; otherwise
    /// the bar fills within the current step. With step 2 and 1 of 4 hours left, the fill is 0.4 +
    /// (0.2 - 0.05) = 0.55.
    /// </summary>
    void BonusTick()
    {
        TimeSpan ts = (dtLastWithdrawing + dtBonusInterval) - DateTime.Now;
        if (ts <= TimeSpan.Zero)
        {
            PrepareBonusPrice();
        }
        else
        {
            imgBonusBar.fillAmount = scaleAmountStep * lastGetheredBonusStep + (scaleAmountStep - scaleAmountStep * (float)ts.TotalSeconds / (float)dtBonusInterval.TotalSeconds);
        }
        txtBonusLastTime.text = ts.ToBonusTimeString();
    }

    /// <summary>
    /// Shows the collectable bonus: fills the bar to the next step, uses the second button sprite
    /// when this pickup will be the fifth, sizes the button to its sprite, and stops the countdown
    /// until PickUpBonus restarts it.
    /// </summary>
    void PrepareBonusPrice()
    {
        imgBonusBar.fillAmount = (lastGetheredBonusStep + 1) * scaleAmountStep;

        btnGetBonus.image.sprite = sBtnGetBonusImg[lastGetheredBonusStep + 1 == bonusSteps ? 1 : 0];

        btnGetBonus.image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,btnGetBonus.image.sprite.textureRect.width);
        btnGetBonus.image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,btnGetBonus.image.sprite.textureRect.height);

        goBonus[0].SetActive(false);
        goBonus[1].SetActive(true);
        onUpdate -= BonusTick;
    }

    void HideBonusPrice()
    {
        goBonus[1].SetActive(false);
        goBonus[0].SetActive(true);
    }

    /// <summary>
    /// Collects the bonus: restarts the 4-hour wait from now, advances the step and pays 50, or 150
    /// when the step reaches five, which also resets it to 0.
    /// </summary>
    public void PickUpBonus()
    {
        dtLastWithdrawing = DateTime.Now;
        HideBonusPrice();

        int bonus = standartBonus;

        if (++lastGetheredBonusStep == bonusSteps)
        {
            lastGetheredBonusStep = 0;
            bonus = megaBonus;
        }

        PopupSystem.FlowingText(tsmBonusInfo, "+"+bonus.ToMoneyFormat());
        money += bonus;
        print("bonuse done! +" + bonus);

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("timeBonus", bonus);
        Analytics.CustomEvent("Pick Up Bonus", data);

        onUpdate += BonusTick;
    }
    #region ROULETTE
    /// <summary>
    /// Subscribes the module to the roulette's result callbacks and to game set launches, and adds
    /// pointer handlers to the spin button for long-press autospin.
    /// </summary>
    void onLaunchModule_roulette()
    {
        roulette.onTotalWinAction += TotalWinMoney;
        roulette.onCycleWinAction += MoneyWinInfoUpdate;
        roulette.onRouletteStop += OnRouletteStop;
        roulette.onStartRouletteSpin += InitiateRouletteSpin;
        onGamesetLaunch += roulette.SetGameset; // подписка на событие запуска маленькой игры 

        EventTrigger trigger = roulette.btnSpin.gameObject.AddComponent<EventTrigger>();

        // Pointer down schedules autospin after the hold time, pointer up cancels it, and leaving
        // the button cancels it and re-enables the next click.
        EventTrigger.Entry entryDown = new EventTrigger.Entry();
        entryDown.eventID = EventTriggerType.PointerDown;
        entryDown.callback.AddListener((BaseEventData eventData) =>
        {
            BtnSpin_PointerDown();
        });

        EventTrigger.Entry entryUp = new EventTrigger.Entry();
        entryUp.eventID = EventTriggerType.PointerUp;
        entryUp.callback.AddListener((BaseEventData eventData) =>
        {
            BreakAutoClick();
        });

        EventTrigger.Entry entryExit = new EventTrigger.Entry();
        entryExit.eventID = EventTriggerType.PointerExit;
        entryExit.callback.AddListener((BaseEventData eventData) =>
        {
            BreakAutoClick();
            EnableNextClick();
        });

        trigger.triggers.Add(entryDown);
        trigger.triggers.Add(entryUp);
        trigger.triggers.Add(entryExit);
    }

    /// <summary>
    /// Per-session roulette setup while the loading screen is up: creates the six lighting programs
    /// used by SetLightingState, initializes the roulette, activates all paylines, subscribes the
    /// win highlight, and resets the red line and the win display.
    /// </summary>
    void OnLoadingScreenShow_roulette()
    {
        // создание программ (mode,min,max)
        requiredModule<MLighting>().CreateProgram_Random(rlp_RND, new MinMax<float>(0.5f, 1f), new MinMax<float>(2f, 4f));
        requiredModule<MLighting>().CreateProgram_2Col_ToCycle(rlp_2ColToCycle, 0.015f, 0.15f);
        requiredModule<MLighting>().CreateProgram_2Col_DownUp(rlp_2ColDownUp, 0.035f, 0.1f, MLighting_P2Col_DownUp.Direction.DownUp);
        requiredModule<MLighting>().CreateProgram_2Col_DownUp(rlp_2ColDown, 0.075f, 0.2f, MLighting_P2Col_DownUp.Direction.Down);
        requiredModule<MLighting>().CreateProgram_2Col_StepFlash(rlp_StepFlash, 0.5f, 0.5f);
        requiredModule<MLighting>().CreateProgram_Pulse_All(rlp_AllBright, 0.3f, 0.15f);

        skipNextClick = false;
        roulette.Initialize();
        SetLines(Roulette.Rules.linesCount);
        roulette.onWinCombinationShow += OnWinCollectionsShow;
        roulette.parent = this;
        SetLines(Roulette.Rules.linesCount);
        mngrVisualEffects.Roulette_RedWinLine_SetZero();
        // Paying 0 refreshes the balance and the win text to 0 and sets the idle lighting.
        TotalWinMoney(0);
    }

    /// <summary>
    /// Closing a session stops all of this module's coroutines and pending Invokes, including
    /// spinning wheels and scheduled autospins. It stops and releases the roulette light programs
    /// and drops the win highlight subscription, so the next session does not add a second one.
    /// </summary>
    void OnCloseCurrentRouletteSession()
    {
        StopAllCoroutines();
        CancelInvoke();

        requiredModule<MLighting>().Program_Stop(rlp_current);                  // для закрытия лампочек в рулетке

        requiredModule<MLighting>().ReleaseProgram(rlp_RND);
        requiredModule<MLighting>().ReleaseProgram(rlp_2ColToCycle);
        requiredModule<MLighting>().ReleaseProgram(rlp_2ColDownUp);
        requiredModule<MLighting>().ReleaseProgram(rlp_2ColDown);
        requiredModule<MLighting>().ReleaseProgram(rlp_StepFlash);
        requiredModule<MLighting>().ReleaseProgram(rlp_AllBright);
        roulette.onWinCombinationShow -= OnWinCollectionsShow;

        PopupSystem.DisableAll();
    }

    /// <summary>
    /// Maps a state to a lamp program and runs it on the roulette group. Cancelling the pending
    /// idle switch first keeps an older timed state from overriding this one.
    /// </summary>
    void SetLightingState(RouletteLightingState state)
    {
        switch (state)
        {
            case RouletteLightingState.idle:
                rlp_current = rlp_RND;
                break;
            case RouletteLightingState.roulette:
                rlp_current = rlp_2ColDown;
                break;
            case RouletteLightingState.bigWin:
                rlp_current = rlp_StepFlash;
                break;
            case RouletteLightingState.scater:
                rlp_current = rlp_2ColToCycle;
                break;
            case RouletteLightingState.bonus:
                rlp_current = rlp_2ColDownUp;
                break;
            case RouletteLightingState.fiveOfKind:
                rlp_current = rlp_StepFlash;
                break;
            case RouletteLightingState.simpleWin:
                rlp_current = rlp_AllBright;
                break;
            default:
                rlp_current = rlp_RND;
                break;
        }

        CancelInvoke("SetLightingState_Idle");
        requiredModule<MLighting>().Program_SetToGroup(rouletteLampsGroupName, rlp_current, true);
    }

    /// <summary>
    /// Timed variant: after time seconds the lamps fall back to idle, unless another state is set
    /// first.
    /// </summary>
    void SetLightingState(RouletteLightingState state, float time)
    {
        SetLightingState(state);
        Invoke("SetLightingState_Idle", time);
    }

    void SetLightingState_Idle()
    {
        SetLightingState(RouletteLightingState.idle);
    }

    /// <summary>
    /// Plays and removes the red win line effects; idRedWinLine_Show holds the running show effect
    /// id, or -1.
    /// </summary>
    class VisualEffectsManager
    {
        Parameters param;
        MVisualEffector mEffector;

        int idRedWinLine_Show = -1;

        public VisualEffectsManager(MVisualEffector mEffector, Parameters parameters)
        {
            this.mEffector = mEffector;
            param = parameters;
        }

        /// <summary>
        /// Starts the show effect and clears the stored id when the effect reports completion.
        /// </summary>
        public void Roulette_RedWinLine_Show()
        {
            idRedWinLine_Show = mEffector.AddEffect(param.tsmRedWinLine.gameObject, param.redWinLineShowAnimationEffect);
            mEffector.AddCallbackToEffect(idRedWinLine_Show, Roulette_ClearIdRedWinLine);
            print("=========   =====  ===== >   show: " + idRedWinLine_Show);
        }

        public void Roulette_ClearIdRedWinLine()
        {
            print("=========   =====  ===== >   clear");
            idRedWinLine_Show = -1;
        }

        /// <summary>
        /// Removes the show effect by its stored id and plays the hide effect.
        /// </summary>
        public void Roulette_RedWinLine_Hide()
        {
            print("=========   =====  ===== >   hide");
            mEffector.RemoveEffect(idRedWinLine_Show);
            mEffector.AddEffect(param.tsmRedWinLine.gameObject, param.redWinLineHideAnimationEffect);
        }

        /// <summary>
        /// Removes the show effect and collapses the line to zero width on x; used at session
        /// start.
        /// </summary>
        public void Roulette_RedWinLine_SetZero()
        {
            print("=========   =====  ===== >   zero");
            mEffector.RemoveEffect(idRedWinLine_Show);
            idRedWinLine_Show = -1;
            param.tsmRedWinLine.localScale = new Vector3(0f, 1f, 1f);
        }
    }

    /// <summary>
    /// Bridges MExperience to this module: relays level-ups as its own onLevelUp event, updates the
    /// experience bar, value and level label, and loads and saves the total under the experience
    /// key.
    /// </summary>
    class Experiense
    {
        private const string PP_EXPERIENCE_KEY = "experience";

        public event System.Action<int> onLevelUp = (int level) => { };
        public event System.Action<int> onSetLevel = (int level) => { };

        MExperience mExp;
        Parameters param;

        public Experiense(MExperience mExperience, Parameters parameters)
        {
            mExp = mExperience;
            param = parameters;

            mExp.onChange += OnChange;
            mExp.onGetExp += OnGetExp;
            mExp.onLevelUp += OnLevelUpG2L;

            // The level label is updated through this class's own event, so every relayed level-up
            // also refreshes the text.
            onLevelUp += OnLevelUp;
        }

        int level
        {
            get
            {
                return mExp.GetLevel();
            }
        }

        int experience
        {
            get
            {
                return mExp.GetFullExp();
            }
        }

        private void OnLevelUpG2L(int level)
        {
            onLevelUp(level);
        }

        /// <summary>
        /// Restores saved experience (0 if none), raises onSetLevel with the current level so the
        /// bet limit follows it, and writes the level label directly.
        /// </summary>
        public void OnInitialization()
        {
            mExp.SetFullExperience(PlayerPrefs.GetInt(PP_EXPERIENCE_KEY, 0));
            mExp.AddExperience(0);
            onSetLevel(level);
            OnLevelUp(level);
        }

        public void OnQuit_SaveExperience()
        {
            PlayerPrefs.SetInt(PP_EXPERIENCE_KEY,experience);
        }


        private void OnChange(float value)
        {
            param.imgExpBar.fillAmount = value;
            param.txtExperienceValue.text = mExp.GetFullExp().ToMoneyFormat();
        }

        private void OnGetExp(int value)
        {
            
        }

        private void OnLevelUp(int value)
        {
            param.txtCurrentLevel.text = "<size=35>" + value + "</size> УРОВЕНЬ";
        }

        public void SendExperience(int exp)
        {
            mExp.AddExperience(exp);
        }
    }


    /// <summary>
    /// skipNextClick swallows the normal click that follows a long press that already started
    /// autospin; isWinColAnim keeps the win highlight loop running.
    /// </summary>
    bool skipNextClick = false;
    bool isWinColAnim = false;

    /// <summary>
    /// Holding the button for timeToAutospin seconds starts autospin; if autospin is already on,
    /// nothing is scheduled.
    /// </summary>
    void BtnSpin_PointerDown()
    {
        if (!roulette.autoSpinEnabled)
        {
            Invoke("AutospinPressed", parameters.timeToAutospin);
        }
    }

    void EnableNextClick()
    {
        skipNextClick = false;
    }

    void BreakAutoClick()
    {
        CancelInvoke("AutospinPressed");
    }

    /// <summary>
    /// Turns autospin on and spins immediately, marking the release click to be skipped.
    /// </summary>
    void AutospinPressed()
    {
        skipNextClick = true;
        roulette.SetAutoSpin(true);
        BtnSpinRoulette_Click();
    }

    /// <summary>
    /// The next autospin starts 2.2 seconds after the previous session ends.
    /// </summary>
    void StartAutoSpin()
    {
        Invoke("BtnSpinRoulette_Click", 2.2f);
    }

    /// <summary>
    /// Entry point for a normal click: consumes skipNextClick once, otherwise spins.
    /// </summary>
    public void TryBtnSpinRoulette_Click()
    {
        if (skipNextClick)
        {
            skipNextClick = false;
        }
        else
        {
            BtnSpinRoulette_Click();
        }
    }

    /// <summary>
    /// Charges totalBet and starts a spin when the player can afford it and no spin is running.
    /// Otherwise it plays a plain click, turns autospin off, cancels any scheduled autospin, and
    /// opens the shop if the balance cannot cover the total bet.
    /// </summary>
    public void BtnSpinRoulette_Click()
    {
        if (money >= totalBet && !roulette.isSpin)
        {
            SoundManager.inst.Spin_Click();

            roulette.BtnSpin_UpdateVisual();

            money = money - totalBet;
            // roulette.SetBet receives the bet, not totalBet, and derives the per-line stake from
            // betType.
            roulette.SetBet(bet);
            txtWin.text = 0.ToMoneyFormat();
            InitiateRouletteSpin();
        }
        else
        {
            SoundManager.inst.Simple_Click();

            if (roulette.autoSpinEnabled)
            {
                skipNextClick = false;
                roulette.SetAutoSpin(false);
                roulette.BtnSpin_UpdateVisual();
                CancelInvoke("BtnSpinRoulette_Click");
            }
            if (money < totalBet)
            {
                BtnShop_Click();
            }
        }
    }

    /// <summary>
    /// Starts a spin; it serves both paid spins and free spins chained from EndSpinBehavior.
    /// Experience grows by totalBet each time, free spins included. Firing onStartRouletteSpin ends
    /// any win highlight before the wheels move.
    /// </summary>
    void InitiateRouletteSpin()
    {
        SoundManager.inst.Music_Roulette_Play();
        mngrVisualEffects.Roulette_RedWinLine_Hide();
        exp.SendExperience(totalBet);
        roulette.SetLinesVisible(false);

        if (onStartRouletteSpin != null)
        {
            onStartRouletteSpin();
        }

        roulette.isSpin = true;
        roulette.BtnSpin_UpdateVisual();

        float delayedStart = 0f;

        // == запуск программы лампочек! == //
        SetLightingState(RouletteLightingState.roulette);

        // Wheels start one after another with a random 0.1 to 0.2 second gap, for example at about
        // 0, 0.15, 0.3, 0.45 and 0.6 seconds for five wheels.
        for (int i = 0; i < roulette.wheels.Length; i++)
        {
            StartCoroutine(SpinWheel(roulette.wheels[i], delayedStart));
            delayedStart += UnityEngine.Random.Range(0.1f, 0.2f);
        }
    }

    void OnRouletteStop()
    {
        SoundManager.inst.Music_Stop();
    }

    /// <summary>
    /// Final payout of a session: credits the amount, shows it, and plays the red win line when it
    /// is positive.
    /// </summary>
    void TotalWinMoney(int totalMoney)
    {
        money += totalMoney;
        MoneyWinInfoUpdate(totalMoney);
        if (totalMoney > 0)
        {
            mngrVisualEffects.Roulette_RedWinLine_Show();
        }
    }

    /// <summary>
    /// Updates the win text; a positive amount plays a sound and flashes the win lights for 3
    /// seconds, and zero returns the lamps to idle.
    /// </summary>
    void MoneyWinInfoUpdate(int winMoney)
    {
        txtWin.text = winMoney.ToMoneyFormat();
        if (winMoney > 0)
        {
            SoundManager.inst.GetMoney();

            SetLightingState(RouletteLightingState.simpleWin, 3f);
        }
        else
        {
            SetLightingState(RouletteLightingState.idle);
        }
    }

    /// <summary>
    /// Animates one wheel in 0.01-second ticks until it stops, then asks the roulette to score;
    /// only the call from the last wheel to stop proceeds.
    /// </summary>
    IEnumerator SpinWheel(Roulette.Wheel wheel, float delayedStart = 0f)
    {
        yield return new WaitForSeconds(delayedStart);
        SoundManager.inst.Wheel_Rotate();

        wheel.speed = 1f;
        wheel.state = Roulette.Wheel.WheelState.stop;
        StartCoroutine(RiseSpeed(wheel));

        bool finish = false;

        while (!finish)
        {
            for (int i = 0; i < wheel.lstBadges.Count; i++)
            {
                // Moves every badge down by the current speed.
                wheel.lstBadges[i].rectTransform.anchoredPosition -= new Vector2(0f, wheel.speed);
            }

            // cellsSkiped is how many full cell steps the bottom visible badge has fallen below
            // its rest position, and offset is the remainder. With a step of 110 and y = -125, one
            // cell was skipped and offset is 15.
            int cellsSkiped = (int)(Mathf.Abs(wheel.lstBadges[roulette.firstActiveIndex].rectTransform.anchoredPosition.y) / (roulette.heightPic + roulette.spaceBetween));
            float offset = Mathf.Abs(wheel.lstBadges[roulette.firstActiveIndex].rectTransform.anchoredPosition.y) % (roulette.heightPic + roulette.spaceBetween);
            // For each skipped cell, the bottom badge moves to the end of the list, is placed in
            // the top slot shifted down by offset and gets a new random badge. The badge that was
            // above the bottom visible row becomes index firstActiveIndex and sits at -offset, so
            // the column keeps scrolling smoothly.
            for (int i = 0; i < cellsSkiped; i++)
            {
                // сдвиг элементов в списке
                wheel.lstBadges.Add(wheel.lstBadges[0]);
                wheel.lstBadges.RemoveAt(0);

                wheel.SetImgPositionByIndex(wheel.lstBadges.Count - 1, -offset);   // стартовая позиция для элемента, на котором символ ушёл за границу видимости
                wheel.GenerateBadgeAtIndex(wheel.lstBadges.Count - 1);
            }


            // обработка окончательного состояния колёс
            if (wheel.state == Roulette.Wheel.WheelState.braking)
            {
                // While braking, the wheel keeps moving at speedMin until the bottom visible badge
                // is within 3 units of rest. Then all badges snap to their slots and the wheel is
                // marked stopped, which CalculateWin waits for.
                if (Mathf.Abs(wheel.lstBadges[roulette.firstActiveIndex].rectTransform.anchoredPosition.y) <= 3f)
                {
                    wheel.speed = 0f;
                    wheel.state = Roulette.Wheel.WheelState.stop;

                    // устанавливаем элементы точно в нужные слоты - по Y

                    for (int i = 0; i < wheel.lstBadges.Count; i++)
                    {
                        wheel.SetImgPositionByIndex(i, 0f);
                    }

                    finish = true;
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
        roulette.CalculateWin();
    }

    /// <summary>
    /// Drives the speed profile: speed rises along speedIncrese over timeIncrese seconds, holds
    /// full speed for timeSpin, then falls by reading speedDecrese from 1 toward 0 until it reaches
    /// speedMin, and finally hands over to braking. The fall loop ends only once the curve value
    /// times speedMax is speedMin or less.
    /// </summary>
    IEnumerator RiseSpeed(Roulette.Wheel wheel)
    {
        float timeStep = 0.01f;
        float time = 0f;

        wheel.state = Roulette.Wheel.WheelState.increaseSpeed;
        do
        {
            time += timeStep;
            wheel.speed = roulette.speedIncrese.Evaluate(time / roulette.timeIncrese) * roulette.speedMax;

            yield return new WaitForSeconds(timeStep);

        } while (time < roulette.timeIncrese);
        wheel.speed = roulette.speedIncrese.Evaluate(1f) * roulette.speedMax;
        wheel.state = Roulette.Wheel.WheelState.fullSpeed;

        yield return new WaitForSeconds(roulette.timeSpin);

        wheel.state = Roulette.Wheel.WheelState.decreaseSpeed;
        time = roulette.timeDecrese;
        do
        {
            time -= timeStep;
            wheel.speed = roulette.speedDecrese.Evaluate(time / roulette.timeDecrese) * roulette.speedMax;

            yield return new WaitForSeconds(timeStep);

        } while (wheel.speed > roulette.speedMin);
        wheel.speed = roulette.speedMin;

        wheel.state = Roulette.Wheel.WheelState.braking;
    }


    /// <summary>
    /// Starts cycling the win highlights and arranges for them to stop on the next spin or on
    /// leaving for the lobby.
    /// </summary>
    void OnWinCollectionsShow(List<Roulette.Badge[]> cols)
    {
        isWinColAnim = true;
        StartCoroutine(WinCollectionsDrawer(cols));
        onBackToLobby += Stop_OnWinCollectionsShow;
        onStartRouletteSpin += Stop_OnWinCollectionsShow;
    }

    /// <summary>
    /// Stops the highlighting and unsubscribes itself from both events, so it runs once per
    /// showing.
    /// </summary>
    void Stop_OnWinCollectionsShow()
    {
        isWinColAnim = false;
        StopAnimationCurrentCollection();
        onBackToLobby -= Stop_OnWinCollectionsShow;
        onStartRouletteSpin -= Stop_OnWinCollectionsShow;
    }

    List<int> lstID;

    /// <summary>
    /// Every showTime seconds it removes the previous highlight effects and adds the highlight
    /// effect to each badge of the next winning run, wrapping around the list; the loop ends after
    /// isWinColAnim is cleared.
    /// </summary>
    IEnumerator WinCollectionsDrawer(List<Roulette.Badge[]> cols)
    {
        lstID = new List<int>();

        int curI = 0;
        while (isWinColAnim)
        {
            StopAnimationCurrentCollection();

            if (++curI == cols.Count)
            {
                curI = 0;
            }
            foreach (Roulette.Badge b in cols[curI])
            {
                lstID.Add(mEffector.AddEffect(b.rectTransform.gameObject, parameters.winCollectionsAnimationEffect));
            }
            yield return new WaitForSeconds(parameters.winCollectionsAnimationEffect_showTime);
        }
    }

    /// <summary>
    /// Removes the effects whose ids were stored for the current highlight.
    /// </summary>
    private void StopAnimationCurrentCollection()
    {
        foreach (int id in lstID)
        {
            mEffector.RemoveEffect(id);
        }
        lstID.Clear();
    }

    #endregion
}
