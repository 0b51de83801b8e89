// Stand-in for the phone's touch screen in the host: each console line is a tap or a button press (README "Play a table by hand").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Touch
{
    static readonly ConcurrentQueue<Action> steps = new ConcurrentQueue<Action>(); // one per frame: press, move, release

    public static void Start()
    {
        PlayerLoopStandIn.OnFrame += () => { if (steps.TryDequeue(out Action step)) step(); };
        new System.Threading.Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length > 0) PlayerLoopStandIn.Post(() => { try { Do(w); } catch (Exception e) { Console.WriteLine("? " + e.Message); } });
            }
        }) { IsBackground = true }.Start();
    }

    static T Find<T>(Func<T, bool> which = null) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy && (which == null || which(c)));
    static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    static E Parse<E>(string s) where E : struct => Enum.Parse<E>(s, true);

    static void Do(string[] w)
    {
        GamePlayManager table = Find<GamePlayManager>(t => !t.IsMinimized); // the table in front
        switch (w[0])
        {
            case "type": Find<Transform>(t => t.name == w[1]).GetComponent<InputField>().text = w.Length > 2 ? w[2] : ""; break;
            case "reg": RegistrationManager.instance.HandleEvents(Parse<RegistrationButtonEvents>(w[1]), Parse<RegistrationScreens>(w[2])); break;
            case "menu": Find<MainMenuScreen>().OnClickOnButton(w[1]); break;
            case "mode": MainMenuRoomHandller.instance.OnChangeMode((int)Parse<GameMode>(w[1])); break; // the main menu's mode tabs
            case "press": MainMenuController.instance.HandleUiEvents(Parse<MainMenuButtonEvent>(w[1])); break; // a main-menu button
            case "back": Input.PressKey(KeyCode.Escape); break; // the device's back key
            case "call": // a button of the missing scene: the public method it calls on an open screen's component, with one argument at most
                var target = Find<MonoBehaviour>(m => m.GetType().Name == w[1]);
                string[] call = w[2].Split(' ', 2);
                MethodInfo method = target.GetType().GetMethod(call[0]);
                method.Invoke(target, method.GetParameters().Select(p => Convert.ChangeType(call[1], p.ParameterType)).ToArray()); break;
            case "click": Shown(w[1]).GetComponent<Button>().onClick.Invoke(); break; // a button by name or path
            case "pick": Shown(w[1]).GetComponent<Dropdown>().value = int.Parse(w[2]); break; // a dropdown's option by index
            case "show": foreach (Transform t in Named(w[1])) Console.WriteLine(Describe(t)); break; // what the named objects show
            case "room": // game type and seats on the room picker, then Play
                var rooms = Find<RoomsManager>();
                rooms.InitSubRoomSelection((int)Parse<GameType>(w[1]));
                steps.Enqueue(() => { });
                steps.Enqueue(() =>
                {
                    var seats = (Transform)Field(rooms, "playersContainer");
                    foreach (Transform b in seats) if (w.Length < 3 || b.GetComponentInChildren<Text>(true).text == w[2]) { b.GetComponent<Button>().onClick.Invoke(); break; }
                    ((Button)Field(rooms, "playButton")).onClick.Invoke();
                });
                break;
            case "yes": case "no": case "ok": // the open pop-up's button
                var popup = (MonoBehaviour)Find<InGameMessageScript>() ?? Find<MessageScript>();
                popup.GetType().GetMethod(w[0] == "yes" ? "OnClickOnYes" : w[0] == "no" ? "OnClickOnNo" : "OnClickOnOk").Invoke(popup, null); break;
            case "ui": table.InGameUiManager.HandleUiEvents(Parse<InGameUiEvents>(w[1])); break;
            case "send": Find<CardSubmissionManager>().SendCards(); break;
            case "tap": // tap stack | open | <n>: a pile, or hand card n (selects it for Group)
                GameObject tapped = int.TryParse(w[1], out int n) ? HandCard(table, n) : Pile(table, w[1]);
                Press(tapped, tapped); break;
            case "drag": Press(HandCard(table, int.Parse(w[1])), Pile(table, w[2])); break; // drag <n> open|finish
            case "hand": Show(table); break;
            case "look": Console.WriteLine("screens: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<ScreenScript>().Where(x => x.gameObject.activeInHierarchy).Select(x => x.name))
                + " | message: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<MessageScript>().Concat<MonoBehaviour>(UnityEngine.Object.FindObjectsOfType<InGameMessageScript>())
                    .SelectMany(m => m.GetComponentsInChildren<Text>(true)).Select(t => t.text).Where(t => t.Length > 0))); break;
            default: Console.WriteLine("? type <field> <text> | reg <button> <screen> | menu <offline|online> | mode OFFLINE | press <menu button> | back | call <component> <method> [argument] | click <name> | pick <dropdown> <n> | show <name> | room <POINT|DEAL|POOL> [seats] | yes | no | ok | ui <event> | tap stack|open|<n> | drag <n> open|finish | send | hand | look"); break;
        }
    }

    static GameObject Pile(GamePlayManager table, string name) =>
        table.InGameManager.tableCards[(int)(name == "stack" ? CardType.Stack : name == "open" ? CardType.DiscardedCard : CardType.FinishCard)];

    static GameObject HandCard(GamePlayManager table, int n) => table.InGameManager.GetMyPlayerObject().GetCards()[n].gameObject;

    /// <summary>Finger down on one object, moved over another, lifted: a tap when both are the same.</summary>
    static void Press(GameObject from, GameObject to)
    {
        steps.Enqueue(() => { Input.mousePosition = Camera.main.WorldToScreenPoint(from.transform.position); Input.SetMouseButton(0, true); });
        steps.Enqueue(() => Input.mousePosition = Camera.main.WorldToScreenPoint(to.transform.position));
        steps.Enqueue(() => Input.SetMouseButton(0, false));
    }

    /// <summary>The objects, hidden ones too, whose path ends with the given name or path (e.g. "MUSIC/ToggleButton").</summary>
    static IEnumerable<Transform> Named(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
        .SelectMany(root => root.GetComponentsInChildren<Transform>(true)).Where(t => ("/" + Path(t)).EndsWith("/" + name));

    static Transform Shown(string name) => Named(name).Last(t => t.gameObject.activeInHierarchy);

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    static string Describe(Transform t) => Path(t) + (t.gameObject.activeInHierarchy ? " shown" : " hidden")
        + (t.TryGetComponent(out Text text) ? " text \"" + text.text + "\" " + text.color : "")
        + (t.TryGetComponent(out InputField field) ? " field \"" + field.text + "\"" : "")
        + (t.TryGetComponent(out Dropdown choice) ? " choice \"" + choice.captionText?.text + "\"" : "")
        + (t.TryGetComponent(out Image image) && image.sprite != null ? " sprite #" + image.sprite.GetHashCode() : "");

    static string Name(CardData c) => c == null ? "-" : c.cardNumber + " " + c.cardIcon;

    static void Show(GamePlayManager table)
    {
        var hand = table.InGameManager.GetMyPlayerObject().GetCards();
        Console.WriteLine(string.Join("\n", hand.Select((c, i) => i + ": " + Name(c.GetCardData()) + " (group " + c.GetGroupId() + ")")));
        Console.WriteLine("open: " + Name(Pile(table, "open").GetComponent<Card>().GetCardData()) + " | wild joker: " + Name((CardData)Field(table.CardsManager, "wildjokerCard"))
            + " | your action: " + table.DragHandller.playerAction + " | " + table.InGameUiManager.tableMessage.text);
    }
}
