using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Rummy.Tests
{
    /// <summary>Practice against the bots on the device (GameMode.OFFLINE rooms, no socket), declaring, arranging the
    /// hand, the developer harnesses and the card rules they rest on.</summary>
    [Collection("server")]
    public class PracticeTests
    {
        static int users;
        readonly ServerFixture server;

        public PracticeTests(ServerFixture server) => this.server = server;

        /// <summary>A user signed up over REST and verified with the texted OTP, logged in on a new app's LOGIN screen.</summary>
        void LoggedIn(double cash = 0)
        {
            string mobile = "96" + (++users).ToString("D8");
            int id = (int)Session.SignUp(server, mobile, "Practice" + users, "q" + mobile + "@mail.co").signUp["lastId"];
            if (cash > 0) Session.Post("/test/credit", new { userId = id, amount = cash });
            Session.LogInAs(mobile);
        }


        /// <summary>The offline tab, a room of the type (the seat count's button when given) and Play.</summary>
        static void Practice(GameType type, int seatsButton = 0, int subTypeButton = 0)
        {
            MainMenuRoomHandller.instance.OnChangeMode((int)GameMode.OFFLINE); // the main menu's offline tab
            Game.Until(() => Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the room picker");
            var rooms = Ui.Screen(ScreenType.ROOM_TYPE_SELECTION).GetComponent<RoomsManager>();
            Game.Until(() => Ui.Field<List<RoomData>>(rooms, "downloadedRoomDetails").Count > 0, "the room list");
            rooms.InitSubRoomSelection((int)type);
            Game.Run(0.5f);
            Ui.Field<Transform>(rooms, "playersContainer").GetChild(seatsButton).GetComponent<Button>().onClick.Invoke();
            Ui.Field<Transform>(rooms, "subTypeContainer").GetChild(subTypeButton).GetComponent<Button>().onClick.Invoke();
            Ui.Field<Button>(rooms, "playButton").onClick.Invoke();
            Game.Until(() => Table != null && Table.InGameManager.GetCurrentInGameState() == InGameState.GAME_RUNNING && Me != null, "the deal", 60);
        }

        static GamePlayManager Table => Object.FindObjectOfType<GamePlayManager>();
        static InGameManager InGame => Table.InGameManager;
        static global::Player Me => Table.InGameManager.GetMyPlayerObject();
        static List<global::Player> Players => InGame.GetMatchDetals().players;
        static Vector3 Pile(CardType type) => InGame.tableCards[(int)type].transform.position;

        static void Pointer(Vector3 world, bool? press)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            Input.mousePosition = new Vector3(p.x, p.y, 0);
            if (press != null) Input.SetMouseButton(0, press.Value);
            Game.Run(0.05f);
        }

        static void Tap(Vector3 world) { Pointer(world, true); Pointer(world, false); }

        static void Settle() => Game.Until(() => !Me.GetCards().Any(c => DG.Tweening.DOTween.IsTweening(c.transform)), "the hand to settle");

        static void Drag(Card card, Vector3 to)
        {
            Settle();
            Pointer(card.transform.position, true);
            Pointer(to, null);
            Pointer(to, false);
        }

        static void MyTurn()
        {
            Game.Until(() => InGame.IsOurPlayerTurn() && Table.DragHandller.playerAction == PlayerAction.TakeCard
            && !Ui.Field<bool>(Table.DragHandller, "isAvoidDragging"), "my turn", 120);
            Game.Run(0.5f); // the last discard's flight settles on the pile
        }

        static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        /// <summary>A card from its face: rank then suit letter (CDHS), "JK" the printed joker.</summary>
        static CardData Data(string face)
        {
            var data = face == "JK" ? new CardData { cardIcon = CardIcon.JOKER, cardNumber = CardNumber.JOKER }
                : new CardData { cardIcon = (CardIcon)"CDHS".IndexOf(face[^1]), cardNumber = (CardNumber)System.Array.IndexOf(Ranks, face[..^1]) };
            data.cardsSprite = CardsManager.GetCardSprite(data);
            return data;
        }

        /// <summary>Gives my cards these faces ("10H", "KS", "JK" the printed joker), as a deal would.</summary>
        static void Deal(params string[] faces)
        {
            List<Card> cards = Me.GetCards();
            Assert.Equal(faces.Length, cards.Count);
            for (int i = 0; i < faces.Length; i++) cards[i].Init(Data(faces[i]), null, false, Table);
            Me.MakeDefaultGroup(); // one group per suit, as the deal leaves them
            Me.SetCardGroupPos(false);
        }

        static Card MyCard(string face) => Me.GetCards().First(c => Face(c.GetCardData()) == face);

        /// <summary>Taps the cards to select them and presses Group.</summary>
        static void Group(params string[] faces)
        {
            foreach (string face in faces)
            {
                Card card = MyCard(face);
                Settle();
                Tap(card.transform.position);
                Assert.True(card.IsSelected(), face + " selected");
            }
            Table.InGameUiManager.HandleUiEvents(InGameUiEvents.Group);
            Game.Run(0.5f);
        }

        /// <summary>The result screen's row of a player.</summary>
        static Transform RowOf(string name) =>
            Object.FindObjectsOfType<Text>().Where(t => t.name == "Name" && t.text == name && t.transform.parent.Find("ResultMessage").GetComponent<Text>().text.Length > 0)
                .Select(t => t.transform.parent).Last();

        /// <summary>The result screen's row of a player: points | message | score.</summary>
        static string Row(string name)
        {
            Transform row = RowOf(name);
            return string.Join("|", new[] { "Points", "ResultMessage", "Score" }.Select(part => row.Find(part).GetComponent<Text>().text));
        }

        static string Bot => Players.First(p => p != Me).GetPlayerData().userName;

        /// <summary>Drags the card to the finish slot, confirms the show and sends the cards.</summary>
        static void Declare(string face)
        {
            Drag(MyCard(face), Pile(CardType.FinishCard));
            Confirm();
            Game.Until(() => Table.CardSubmissionManager != null, "the show screen");
            Game.Run(0.5f);
            Table.CardSubmissionManager.SendCards();
            Game.Until(() => Table.ResultManager != null, "the result screen");
            Game.Run(0.5f);
        }

        /// <summary>Yes on the table's confirmation pop-up.</summary>
        static void Confirm()
        {
            Game.Until(() => Object.FindObjectOfType<InGameMessageScript>() != null, "the confirmation");
            Game.Run(0.2f);
            Object.FindObjectOfType<InGameMessageScript>().OnClickOnYes();
        }

        static void Pick()
        {
            MyTurn();
            Tap(Pile(CardType.Stack));
            Game.Until(() => Me.GetCards().Count == 14, "the pick");
        }

        static List<CardData> Stack => Ui.Field<List<CardData>>(Table.CardsManager, "closeCardsList");
        static List<CardData> Discards => Ui.Field<List<CardData>>(Table.CardsManager, "openCardsList");
        static bool Same(CardData a, CardData b) => a.cardIcon == b.cardIcon && a.cardNumber == b.cardNumber;

        [Fact]
        public void PracticeDealsTossesAndPlaysTheBotsUntilTheStackIsReshuffled()
        {
            LoggedIn();
            Practice(GameType.POINT, seatsButton: 1); // the 6-seat room
            string[] botNames = JsonMapper.ToObject<string[]>(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "Files", "BotsName.json")));
            Assert.Equal(6, Players.Count);
            Assert.All(Players, p => Assert.Equal(13, p.GetCards().Count));
            Assert.All(Players.Where(p => p != Me), p => Assert.Contains(p.GetPlayerData().userName, botNames));
            CardData wild = Table.CardsManager.GetWildJokerCard();
            Assert.True(InGame.tableCards[3].activeSelf);
            Assert.Same(wild.cardsSprite, InGame.tableCards[3].GetComponent<SpriteRenderer>().sprite);
            Assert.Contains(InGame.GetCurrentTurn(), Players.Select(p => p.GetPlayerData().userId)); // the toss
            Assert.Equal(106 - 1 - 6 * 13 - 1, Stack.Count);

            // My turn: a tap on the open card (or the deck when it is a joker), then a drag onto the open pile.
            MyTurn();
            CardData open = Discards.Last();
            bool openPick = !Table.CardsManager.IsJokerCard(open);
            Tap(Pile(openPick ? CardType.DiscardedCard : CardType.Stack));
            Game.Until(() => Me.GetCards().Count == 14, "the pick");
            if (openPick) Assert.Contains(Me.GetCards(), c => Same(c.GetCardData(), open));
            Card discard = Me.GetCards().First(c => !Table.CardsManager.IsJokerCard(c.GetCardData()));
            CardData thrown = discard.GetCardData();
            Drag(discard, Pile(CardType.DiscardedCard));
            Game.Until(() => Me.GetCards().Count == 13 && Discards.Count > 0 && Same(Discards.Last(), thrown), "the discard");
            Assert.True(Same(InGame.tableCards[1].GetComponent<Card>().GetCardData(), thrown));

            // The bots pick and discard in turn; the stack runs low (as after many more turns) before mine comes back.
            Game.Until(() => !InGame.IsOurPlayerTurn(), "the next seat's turn");
            while (Stack.Count >= 8) { Discards.Insert(0, Stack[0]); Stack.RemoveAt(0); }
            MyTurn();
            Assert.All(Players, p => Assert.Equal(13, p.GetCards().Count));
            // All discards but the top one went back under the stack (the last bot's discard lands after it).
            Assert.InRange(Discards.Count, 1, 2);
            Assert.Equal(106 - 1 - 6 * 13, Stack.Count + Discards.Count);
            Tap(Pile(CardType.Stack));
            Game.Until(() => Me.GetCards().Count == 14, "a pick from the reshuffled stack");
            Assert.Equal(SocketState.NULL, Table.SocketController.GetSocketState()); // all on the device
            Game.NoExceptions();
        }

        [Fact]
        public void ThePickerOfAnotherTableHasNoRoomsAtAPracticeTable()
        {
            LoggedIn();
            Practice(GameType.POINT);
            Table.InGameUiManager.HandleUiEvents(InGameUiEvents.AddTable);
            Game.Until(() => Table.InGameUiManager.IsScreenActive(InGameScreens.AddTable), "the room picker on the table");
            Game.Run(0.1f);
            var picker = Table.InGameUiManager.GetScreen(InGameScreens.AddTable).GetComponent<AddTableUiManager>();
            picker.SelectGameType((int)GameType.POINT); // no rooms come in offline mode
            Game.Run(0.5f);
            Assert.False(Ui.Field<Button>(picker, "playButton").interactable);
            Assert.False(picker.sliderWindow.activeSelf);
            Game.NoExceptions();
        }

        [Fact]
        public void TheTurnTimerMissesTurnsAndThreeMissesDropThePlayer()
        {
            LoggedIn();
            Practice(GameType.POINT);
            for (int miss = 1; miss <= 3; miss++)
            {
                MyTurn();
                float start = Time.time;
                Game.Until(() => Me.GetTurnMissCount() == miss, "missed turn " + miss, 50);
                Assert.InRange(Time.time - start, (miss == 1 ? 45 : 30) - 2, miss == 1 ? 45 : 30); // 30 s after a missed turn
            }
            Game.Until(() => Table.ResultManager != null, "the result screen");
            Game.Run(0.5f);
            Assert.True(Me.IsMiddleDrop());
            Assert.Equal("40|Middle-Drop|", Row(Me.GetPlayerData().userName));
            Assert.Equal("0|Winner|", Row(Bot));
            Game.Until(() => Session.InMainMenu() && Table == null, "the main menu after the game", 60);
            Game.NoExceptions();
        }

        /// <summary>On my turn: a pick, then a hand of two sequences, a set and a run grouped, and the 14th card shown.</summary>
        static void DeclareAValidHand()
        {
            Pick();
            Deal("3H", "4H", "5H", "6H", "7S", "8S", "9S", "KC", "KD", "KH", "2D", "3D", "4D", "9D");
            Table.CardsManager.SetWildJokerCard(Data("7C"));
            Group("3H", "4H", "5H", "6H");
            Group("7S", "8S", "9S");
            Group("KC", "KD", "KH");
            Group("2D", "3D", "4D");
            Declare("9D");
        }

        [Fact]
        public void DeclaringAValidHandWinsTheDealThenAWrongShowEndsTheGame()
        {
            LoggedIn();
            Practice(GameType.DEAL); // Deal 2: two deals, each player starts with 2 x 80 points
            DeclareAValidHand();
            int botPoints = Table.AIBrainScript.CalculateCardPoints(Players.First(p => p != Me).GetAllCardsGroup()).totalCardGroupPoint;
            Assert.InRange(botPoints, 0, 80); // the first bot is dealt a prepared winning hand when its cards are still in the stack
            Assert.Equal("0|Winner|" + (160 + botPoints), Row(Me.GetPlayerData().userName));
            Assert.Equal(botPoints + "|Lost|" + (160 - botPoints), Row(Bot));

            Game.Until(() => Table.ResultManager == null && Me != null, "the next deal", 60);
            Pick();
            Assert.Equal(1, Table.RoomData.currentRound);
            Assert.Equal(13, Players.First(p => p != Me).GetCards().Count);
            Deal("2C", "5D", "9H", "JS", "4C", "7D", "QH", "3S", "8C", "10D", "KH", "6S", "AC", "2H");
            Declare("2H");
            Assert.True(Me.IsWrongShow());
            Assert.Equal(80, InGame.GetSubmitedCardsPoint());
            // The last deal's winner is the higher total, a tie going to the first seat.
            Assert.Equal(botPoints < 80 ? "80|Wrong Show|" + (botPoints + 80) : "0|Winner|160", Row(Me.GetPlayerData().userName));
            Assert.EndsWith("|" + (240 - botPoints), Row(Bot));
            Game.Until(() => Session.InMainMenu() && Table == null, "the main menu after the last deal", 60);
            Game.NoExceptions();
        }

        [Fact]
        public void NoToTheShowQuestionLeavesTheHandInPlay()
        {
            LoggedIn();
            Practice(GameType.POINT);
            Pick();
            for (int ask = 0; ask < 2; ask++) // the pop-up closed by No no longer blocks the next drag
            {
                Drag(Me.GetCards()[0], Pile(CardType.FinishCard));
                Game.Until(() => Object.FindObjectOfType<InGameMessageScript>() != null, "the show question");
                Game.Run(0.2f);
                Object.FindObjectOfType<InGameMessageScript>().OnClickOnNo();
                Game.Run(0.5f);
                Assert.False(Ui.Field<bool>(Table.DragHandller, "isAvoidDragging"));
            }
            Card card = Me.GetCards()[2];
            Settle();
            Tap(card.transform.position);
            Assert.True(card.IsSelected());
            Game.NoExceptions();
        }

        [Fact]
        public void AValidDeclareOnTheLastDealIsNoWrongShow()
        {
            LoggedIn();
            Practice(GameType.DEAL); // Deal 2: the first deal dropped, the second declared
            MyTurn();
            Table.InGameUiManager.HandleUiEvents(InGameUiEvents.Drop);
            Confirm();
            Game.Until(() => Table.ResultManager != null, "the first result");
            Game.Until(() => Table.ResultManager == null && Me != null, "the last deal", 60);
            DeclareAValidHand();
            Assert.False(Me.IsWrongShow());
            Assert.StartsWith("0|", Row(Me.GetPlayerData().userName));
            Assert.DoesNotContain("Wrong Show", Row(Me.GetPlayerData().userName));
            Game.NoExceptions();
        }

        /// <summary>The bot shows on its first turn; my hand holds no meld (80 points).</summary>
        static void BotShows()
        {
            typeof(global::Player).GetField("botShowCardCount", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Players.First(p => p != Me), 1);
            Game.Until(() => Me.GetCards().Count == 13, "my hand");
            Deal("KC", "QD", "JS", "10H", "KS", "QH", "JD", "10C", "AC", "AD", "9S", "9H", "8D");
            Table.CardsManager.SetWildJokerCard(Data("7C"));
            Game.Until(() => Table.ResultManager != null, "the bot's show", 120);
            Game.Run(3); // the result's seconds: the turn timer stopped
        }

        [Fact]
        public void PoolRoundsLostToABotsShowCountOnceAndTheNextGameStartsFromZero()
        {
            LoggedIn();
            Practice(GameType.POOL); // Pool 101
            BotShows();
            Assert.Equal("80|Lost|80", Row(Me.GetPlayerData().userName));
            Game.Until(() => Table.ResultManager == null && Me != null && InGame.GetCurrentInGameState() == InGameState.GAME_RUNNING, "the next round", 60);
            BotShows();
            Assert.Equal("80|Lost|160", Row(Me.GetPlayerData().userName)); // out at 101
            Game.Until(() => Session.InMainMenu() && Table == null, "the main menu after the game", 60);
            Practice(GameType.POOL);
            BotShows();
            Assert.Equal("80|Lost|80", Row(Me.GetPlayerData().userName));
            Game.NoExceptions();
        }

        [Fact]
        public void DroppingOnTheFirstTurnCostsTwentyPoints()
        {
            LoggedIn();
            Practice(GameType.POINT);
            MyTurn();
            Table.InGameUiManager.HandleUiEvents(InGameUiEvents.Drop);
            Confirm();
            Game.Until(() => Table.ResultManager != null, "the result screen");
            Game.Run(0.5f);
            Assert.Equal("20|First-Drop|", Row(Me.GetPlayerData().userName));
            Assert.Equal(1f, RowOf(Bot).Find("Name").GetComponent<Text>().color.a); // the winner's name is drawn
            Assert.NotEqual(RowOf(Bot).GetComponent<Image>().color, RowOf(Me.GetPlayerData().userName).GetComponent<Image>().color); // and the winner's row stands out
            Game.NoExceptions();
        }

        [Fact]
        public void ReplayAfterAPracticeGameReloadsTheSameTable()
        {
            LoggedIn(cash: 500); // a replay needs the room's entry in the wallet
            Practice(GameType.POINT);
            GamePlayManager table = Table;
            MyTurn();
            table.InGameUiManager.HandleUiEvents(InGameUiEvents.Drop);
            Confirm();
            Game.Until(() => table.ResultManager != null && table.ResultManager.replayPopUp.activeSelf, "the replay pop-up", 60);
            table.ResultManager.OnClickOnReplayPopUp(true);
            Game.Until(() => table.ResultManager == null, "the countdown's end", 60);
            Game.Run(1); // the table reloads
            Assert.Same(table, Assert.Single(Object.FindObjectsOfType<GamePlayManager>()));
            Game.Until(() => Me != null && Me.GetCards().Count == 13, "the new match's deal on that table");
            Game.Run(20); // its turns run
            Game.NoExceptions();
        }

        static string[] Strips() => Object.FindObjectsOfType<CardStrip>().Select(s => s.text.text).OrderBy(t => t).ToArray();

        static string[][] Groups() => Me.GetAllCardsGroup().Where(g => g.Count > 0)
            .Select(g => g.Select(c => Face(c.GetCardData())).ToArray()).ToArray();

        static string Canon(string[] group) => string.Join(" ", group.OrderBy(f => f, System.StringComparer.Ordinal));

        static string Face(CardData d) => d.cardNumber == CardNumber.JOKER ? "JK" : Ranks[(int)d.cardNumber] + "CDHS"[(int)d.cardIcon];

        [Fact]
        public void ArrangingTheHandGroupsSortsAndNamesTheGroups()
        {
            LoggedIn();
            Practice(GameType.POINT);
            Table.CardsManager.SetWildJokerCard(Data("7C")); // sevens are jokers
            Deal("KS", "5H", "2C", "10S", "3H", "KD", "AC", "6H", "7D", "5D", "4H", "9S", "KC");
            Game.Run(1);

            // Sort puts each group in rank order.
            Table.InGameUiManager.HandleUiEvents(InGameUiEvents.Sort);
            Game.Run(1);
            Assert.All(Me.GetAllCardsGroup(), g => Assert.Equal(g.Select(c => c.GetCardData().cardNumber).OrderBy(n => n), g.Select(c => c.GetCardData().cardNumber)));

            Group("4H", "6H", "3H", "5H");
            Group("9S", "7D", "10S");
            Group("KC", "KS", "KD");
            Group("2C", "AC", "5D");
            Assert.Equal(new[] { "2C 5D AC", "KC KD KS", "10S 7D 9S", "3H 4H 5H 6H" }, Groups().Select(Canon));
            Assert.Equal(new[] { "ImPure Sequence", "Invalid(17)", "Pure Sequence", "Set" }, Strips());
            Assert.Equal("17", Table.InGameUiManager.calculatedtPointsText.text); // 2 + 5 + 10: only the loose group counts

            // A card dragged next to another joins its group: the kings with a 2 are no longer a set (2 + 30 + 5 + 10).
            Drag(MyCard("2C"), MyCard("KS").transform.position + new Vector3(0.3f, 0, 0));
            Game.Run(1);
            Assert.Contains(Groups(), g => g.Contains("2C") && g.Contains("KS"));
            Assert.Equal("47", Table.InGameUiManager.calculatedtPointsText.text);
            Assert.Equal(new[] { "ImPure Sequence", "Invalid(15)", "Invalid(32)", "Pure Sequence" }, Strips());

            // At most 6 groups.
            while (Me.GetAllCardsGroup().Count(g => g.Count > 0) < 6) Group(Groups().First(g => g.Length > 1).Last());
            Group(Groups().First(g => g.Length > 1).Last());
            Assert.Contains("Sorry, you cannot make more than 6 groups.", Object.FindObjectsOfType<Text>().Select(t => t.text));
            Assert.Equal(6, Me.GetAllCardsGroup().Count(g => g.Count > 0));

            // Auto-sort: runs, then sets, then runs and sets with jokers, then the rest by suit.
            Table.InGameUiManager.ToggleAutoSorting();
            Game.Run(1);
            Assert.Equal(new[] { "3H 4H 5H 6H", "KC KD KS", "10S 7D 9S", "2C AC", "5D" }, Groups().Select(Canon));
            Game.NoExceptions();
        }

        /// <summary>New cards on the table (not in a hand), one list per group of faces ("3H 4H 5H").</summary>
        static List<List<Card>> Hand(params string[] groups) => groups.Select(g => g.Split(' ').Select(f =>
            Table.CardsManager.SpawnCard(InGame.cardsPrefab, InGame.tableCards[0].transform, Data(f), InGame.allCardsParent)).ToList()).ToList();

        static int Points(params string[] groups) => Table.AIBrainScript.CalculateCardPoints(Hand(groups)).totalCardGroupPoint;

        static CardsGroupType Kind(string group) => Table.CardsManager.GetGroupType(Hand(group)[0]);

        [Fact]
        public void MeldsAndPointsFollowTheRules()
        {
            LoggedIn();
            Practice(GameType.POINT);
            Table.CardsManager.SetWildJokerCard(Data("7C")); // sevens are jokers
            Assert.Equal(CardsGroupType.PURE_SEQUENCE, Kind("3H 4H 5H"));
            Assert.Equal(CardsGroupType.PURE_SEQUENCE, Kind("AS 2S 3S"));   // ace low
            Assert.Equal(CardsGroupType.PURE_SEQUENCE, Kind("QS KS AS"));   // ace high
            Assert.Equal(CardsGroupType.NORMAL, Kind("KS AS 2S"));          // no wrap round the ace
            Assert.Equal(CardsGroupType.PURE_SEQUENCE, Kind("5D 6D 7D"));   // a wild-rank card stands as itself
            Assert.Equal(CardsGroupType.IMPURE_SEQUENCE, Kind("9S 7D JS")); // a joker for the ten
            Assert.Equal(CardsGroupType.IMPURE_SEQUENCE, Kind("5D 6D JK")); // a printed joker is never pure
            Assert.Equal(CardsGroupType.NORMAL, Kind("9S 7D QS"));          // one joker cannot fill two gaps
            Assert.Equal(CardsGroupType.SET, Kind("KC KD KS"));
            Assert.Equal(CardsGroupType.SET, Kind("KC KD 7H"));
            Assert.Equal(CardsGroupType.NORMAL, Kind("KC KC KS"));          // one suit twice

            Assert.Equal(30 + 7, Points("KC KD KS", "2C 5D"));                         // no pure sequence: every group counts
            Assert.Equal(30 + 7, Points("3H 4H 5H", "KC KD KS", "2C 5D"));             // one sequence only: sets count too
            Assert.Equal(7, Points("3H 4H 5H", "9S 7D JS", "KC KD KS", "2C 5D"));      // two sequences: loose cards only
            Assert.Equal(7, Points("9S 10S JS QS KS AS", "KC KD KS", "2C 5D"));         // a pure run of six is two sequences
            Assert.Equal(30 + 2, Points("KC KD KS", "2C JK 7D"));                       // jokers score nothing
            Assert.Equal(80, Points("KC QD JS 10H", "KD QS JH 9C", "AC AD 9S 8H"));     // capped at 80

            Table.CardsManager.SetWildJokerCard(Data("JK")); // a printed joker named wild: aces are the jokers
            Assert.True(Table.CardsManager.IsJokerCard(Data("AH")));
            Assert.False(Table.CardsManager.IsJokerCard(Data("7C")));
            Assert.Equal(CardsGroupType.IMPURE_SEQUENCE, Kind("5D 6D AS"));
            Assert.Equal(30, Points("KC KD KS", "AC AD"));
            Game.NoExceptions();
        }

        /// <summary>Auto-sort's grouping of these faces: the groups by id, each in the order given.</summary>
        static string[] AutoSort(string faces)
        {
            List<Card> cards = Hand(faces)[0];
            int next = CardSortingManager.instance.SortCards(cards);
            return next < 0 ? new string[0] : Enumerable.Range(1, next - 1).Select(id => string.Join(" ", cards.Where(c => c.GetGroupId() == id).Select(c => Face(c.GetCardData())))).ToArray();
        }

        [Fact]
        public void AutoSortFindsRunsSetsAndJokerMeldsWithTheRummyLibrary()
        {
            LoggedIn();
            Practice(GameType.POINT);
            Table.CardsManager.SetWildJokerCard(Data("7C"));
            Assert.Equal(new[] { "3H 4H 5H 6H", "KC KD KS", "9D" }, AutoSort("3H KC 4H 9D KD 5H KS 6H"));
            Assert.Equal(new[] { "QS KS AS", "AD 2D 3D" }, AutoSort("QS AD KS 2D AS 3D"));              // ace low and high
            Assert.Equal(new[] { "9S 10S 7D", "QH QC JK" }, AutoSort("9S QH 10S QC 7D JK"));            // jokers complete the leftovers
            Assert.Equal(new[] { "4H 5H 6H", "4H 4C 4S", "8D" }, AutoSort("4H 5H 6H 4H 4C 4S 8D"));     // both decks' copies
            List<Card> loose = Hand("2C 9H KD")[0];
            loose.ForEach(c => c.SetGroupId(5));
            Assert.Equal(-1, CardSortingManager.instance.SortCards(loose));                           // nothing melds: ids kept
            Assert.All(loose, c => Assert.Equal(5, c.GetGroupId()));
            Game.NoExceptions();
        }

        [Fact]
        public void TheDeveloperHarnessesLogAndSortOnTheirKey()
        {
            LoggedIn();
            Practice(GameType.POINT);
            var log = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            System.Console.SetOut(log);
            bool logging = UnityEngine.Debug.Enabled;
            UnityEngine.Debug.Enabled = true;
            try
            {
                var sorting = new GameObject("CardSorting");
                sorting.SetActive(false);
                sorting.AddComponent<CardSorting>().userCards = Enumerable.Range(0, 14).Select(i => new GameObject("Card1_" + i).AddComponent<rummy.Cards.Card1>()).ToArray();
                sorting.SetActive(true);
                Game.Run(0.1f);
            }
            finally { System.Console.SetOut(console); UnityEngine.Debug.Enabled = logging; }
            Assert.Contains("Sequence = CLUBS_NINE##CLUBS_TEN##CLUBS_JACK##", log.ToString());
            Assert.Contains("sequence 2 = DIAMONDS_FIVE##SPADES_JOKER##DIAMONDS_SEVEN##DIAMONDS_EIGHT##", log.ToString()); // the joker as the six

            // SortingTest on the table: A sorts its cards and lays the groups out left to right.
            var harness = new GameObject("SortingTest");
            harness.transform.SetParent(Table.transform, false);
            harness.SetActive(false);
            SortingTest test = harness.AddComponent<SortingTest>();
            test.availableCards = Hand("KC 5H 2D KD 3H KS 4H")[0];
            test.wildJoker = Data("7C");
            harness.SetActive(true);
            Game.Run(0.1f);
            Input.PressKey(KeyCode.A);
            Game.Run(0.5f);
            Assert.Equal(new[] { 0f, 2f, 4f, 9f, 11f, 13f, 18f }, test.availableCards.OrderBy(c => c.transform.position.x).Select(c => c.transform.position.x));
            Assert.Equal("5H 3H 4H KC KD KS 2D", string.Join(" ", test.availableCards.OrderBy(c => c.transform.position.x).Select(c => Face(c.GetCardData()))));

            var calculator = new GameObject("CardPointCalculator").AddComponent<CardPointCalculator>();
            calculator.dummyList.Add(new DummyClass { cardsList = new List<CardData> { Data("3H"), Data("4H"), Data("5H") } });
            Input.PressKey(KeyCode.A);
            Game.Run(0.1f);
            Game.NoExceptions();
        }
    }
}
