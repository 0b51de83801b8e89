// Stand-in for the game's table servers (socket.io on 3002 cash / 3011 practice): seats, bots, deal, turns, show, scores.
const http = require('http');
const { Server } = require('socket.io');
const store = require('./store.js');
const { later } = store;
store.tables = new Map(); // every open table of both servers, by id

// seconds of each countdown and milliseconds of each pause (all divided by RUMMY_SERVER_SPEED through store.later)
const WAIT = 10, PRIVATE_WAIT = 60, TURN = 30, SHOW = 23, NEXT_ROUND = 15, GAME_OVER = 25;
const TOSS_MS = 6000, DEAL_MS = 7000, BOT_PICK_MS = 2500, BOT_DROP_MS = 1500, CHAT_MS = 1500, END_MS = 1000;
const BOT_NAMES = ['Aarav', 'Vihaan', 'Priya', 'Ananya', 'Rohan', 'Kavya', 'Arjun', 'Isha', 'Karan', 'Meera', 'Dev', 'Nisha'];
const BOT_LINES = ['Good luck!', 'Nice move', 'Well played', 'Let us see', 'Hi there', 'All the best'];
let nextBotId = 9000001;

// ---- cards: {cardIndex, cardTypeValue (0-3 suits, 5 joker), cardNumber (1 ace .. 13 king, 0 joker)} ----
function shuffle(a) {
  for (let i = a.length - 1; i > 0; i--) { const j = Math.floor(Math.random() * (i + 1)); [a[i], a[j]] = [a[j], a[i]]; }
  return a;
}
function shuffledDecks() { // two decks with one printed joker each
  const cards = [];
  for (let d = 0; d < 2; d++) {
    for (let s = 0; s < 4; s++) for (let n = 1; n <= 13; n++) cards.push({ cardTypeValue: s, cardNumber: n });
    cards.push({ cardTypeValue: 5, cardNumber: 0 });
  }
  cards.forEach((c, i) => (c.cardIndex = i));
  return shuffle(cards);
}
const card = (c) => (c ? { cardIndex: c.cardIndex, cardTypeValue: c.cardTypeValue, cardNumber: c.cardNumber } : false);
const value = (c) => (c.cardNumber === 1 || c.cardNumber >= 10 ? 10 : c.cardNumber);
// printed jokers always; the wild card's number otherwise, or aces when the wild card is a printed joker (as CardsManager.IsJokerCard)
const isJoker = (c, wild) => c.cardNumber === 0 || (!!wild && (wild.cardNumber === 0 ? c.cardNumber === 1 : c.cardNumber === wild.cardNumber));

// Best arrangement of a hand: {points, groups}. strict: a pure sequence and a second sequence are needed,
// otherwise every card counts. Runs of 3+ in one suit (ace low or high), sets of 3-4 ranks in distinct suits.
function arrange(hand, wild, strict = true) {
  const nat = hand.filter((c) => !isJoker(c, wild)), jok = hand.filter((c) => isJoker(c, wild));
  const n = nat.length, memo = new Map(), INF = 1e9;
  const has = (mask, i) => (mask >> i) & 1;
  function melds(mask, c, j) { // every set or run with nat[c] from the cards of mask, using at most j jokers
    const out = [], me = nat[c];
    const sets = (from, m, suits, size) => {
      for (let k = Math.max(0, 3 - size); size + k <= 4 && k <= j; k++) out.push({ m, k, run: false, pure: false });
      for (let i = from; i < n && size < 4; i++) {
        if (has(mask, i) && nat[i].cardNumber === me.cardNumber && !suits.includes(nat[i].cardTypeValue))
          sets(i + 1, m | (1 << i), suits.concat(nat[i].cardTypeValue), size + 1);
      }
    };
    sets(0, 1 << c, [me.cardTypeValue], 1);
    for (const rc of me.cardNumber === 1 ? [1, 14] : [me.cardNumber]) {
      for (let a = Math.max(1, rc - 12); a <= rc; a++) {
        for (let b = Math.max(a + 2, rc); b <= Math.min(14, a + 12); b++) {
          const walk = (r, m, k) => {
            if (k > j) return;
            if (r > b) { out.push({ m, k, run: true, pure: k === 0 }); return; }
            if (r === rc) return walk(r + 1, m, k);
            const want = r === 14 ? 1 : r;
            const i = nat.findIndex((x, ix) => has(mask, ix) && !(m >> ix & 1) && x.cardTypeValue === me.cardTypeValue && x.cardNumber === want);
            if (i >= 0) walk(r + 1, m | (1 << i), k);
            walk(r + 1, m, k + 1);
          };
          walk(a, 1 << c, 0);
        }
      }
    }
    return out;
  }
  function best(mask, j, np, nr) { // np: a pure run still needed, nr: runs still needed
    if (!mask) return { v: np || nr ? INF : 0 };
    const key = ((mask * 16 + Math.min(j, 15)) * 2 + np) * 3 + nr;
    if (memo.has(key)) return memo.get(key);
    let c = 0;
    while (!has(mask, c)) c++;
    let res = { v: value(nat[c]) + best(mask ^ (1 << c), j, np, nr).v, m: null, c };
    for (const m of melds(mask, c, j)) {
      const v = best(mask ^ m.m, j - m.k, m.pure ? 0 : np, m.run ? Math.max(0, nr - 1) : nr).v;
      if (v < res.v) res = { v, m, c };
    }
    memo.set(key, res);
    return res;
  }
  const full = (1 << n) - 1;
  let [np, nr] = strict ? [1, 2] : [0, 0], mask = full, j = jok.length;
  const top = best(full, j, np, nr);
  if (top.v >= INF) return { points: hand.reduce((s, c) => s + (isJoker(c, wild) ? 0 : value(c)), 0), groups: [hand.slice()] };
  const groups = [], loose = [], jokers = jok.slice();
  while (mask) {
    const r = best(mask, j, np, nr);
    if (!r.m) { loose.push(nat[r.c]); mask ^= 1 << r.c; continue; }
    groups.push(nat.filter((x, i) => r.m.m >> i & 1).sort((x, y) => x.cardNumber - y.cardNumber).concat(jokers.splice(0, r.m.k)));
    mask ^= r.m.m; j -= r.m.k;
    if (r.m.pure) np = 0;
    if (r.m.run) nr = Math.max(0, nr - 1);
  }
  if (loose.length + jokers.length) groups.push(loose.concat(jokers));
  return { points: top.v, groups };
}
const flat = (groups, result) => ({ cards: [].concat(...groups).map(card), cardGroup: { groups: groups.map((g) => g.length), result } });
function submission(d, result) { // the client's hand as it submitted it: cards in group order and the group sizes
  const cards = Array.isArray(d.cards) ? d.cards.map(card) : [];
  let groups = d.cardGroup && Array.isArray(d.cardGroup.groups) ? d.cardGroup.groups.map(Number) : [];
  if (groups.reduce((s, g) => s + g, 0) !== cards.length) groups = [cards.length];
  return { cards, cardGroup: { groups, result } };
}

// ---- the server ----
function start(port, { practice }) {
  const server = http.createServer();
  const io = new Server(server, { allowEIO3: true, cors: { origin: '*' } });
  const tables = new Map(); // tableId -> table

  const roomOf = (t) => 'table:' + t.tableId;
  const emit = (t, ev, ...args) => io.to(roomOf(t)).emit(ev, ...args);
  const humans = (t) => t.players.filter((p) => !p.bot);
  const inRound = (p) => p.dealt && !p.dropped && !p.left && !p.wrongShow && !p.out;
  const active = (t) => t.players.filter(inRound);
  const running = (t) => ['playing', 'show', 'submit'].includes(t.state);
  const findPlayer = (t, userId) => t && t.players.find((p) => p.userId === Number(userId));
  const findRoom = (d) => store.rooms.find((r) => String(r.roomId) === String(d.roomId)) || { roomId: Number(d.roomId), gameType: 'Point' };

  // money: humans only; cash tables move wallet money (coins = mainWallet + winWallet), practice tables move chips (coins)
  function money(t, p, amount, paymentType) {
    const u = !p.bot && amount && store.getUser(p.userId);
    if (!u) return;
    if (practice) return store.adjust(p.userId, { coins: amount });
    if (amount > 0) store.adjust(p.userId, { winWallet: amount });
    else {
      const take = Math.min(-amount, Math.max(0, Number(u.mainWallet) || 0));
      store.adjust(p.userId, { mainWallet: -take, winWallet: amount + take });
    }
    store.addTransaction(p.userId, { type: 'Game', paymentType, amount: Math.abs(amount).toFixed(2), orderId: t.tableId });
  }

  // ---- timers: one phase countdown per table; stop() makes every pending callback of the table stale ----
  function stop(t) { t.gen++; clearTimeout(t.timer); }
  function after(t, ms, fn) { const g = t.gen; later(ms, () => g === t.gen && fn()); }
  function countdown(t, secs, tick, done) {
    stop(t);
    const g = t.gen;
    const step = (s) => { if (g !== t.gen) return; tick(s); if (s <= 0) return done(); t.timer = later(1000, () => step(s - 1)); };
    step(secs);
  }

  // ---- payloads ----
  function playerObject(t, isStart) {
    return t.players.map((p, i) => ({
      tableId: t.tableId, matchRound: t.round, userId: p.userId, userName: p.userName, isStart,
      isturn: isStart && i === t.turn, isDealer: isStart && i === t.dealer,
      isFirstDrop: p.dropped === 'first', isMiddleDrop: p.dropped === 'middle',
      isBlocked: !!(p.dropped || p.wrongShow || p.out), isGameBlock: !!p.out, isLeft: !!p.left, isWrongShow: !!p.wrongShow,
      totalPoints: p.total, socketId: p.sid || '', profileImage: null, cards: isStart ? p.cards.map(card) : [],
    }));
  }
  // openCard/oldOpenCard: the discard pile's top and the card under it; on a pick from the pile, the card taken and the new top
  function turnAndCard(t, cardEvent, whichCard, taken) {
    const top = t.open[t.open.length - 1], under = t.open[t.open.length - 2];
    return { turnAndCard: {
      nextcard: card(t.stack[t.stack.length - 1]),
      openCard: taken ? card(taken) : card(top && top.card),
      oldOpenCard: taken ? card(top && top.card) : card(under && under.card),
      currentTurnIndex: t.turn, cardEvent, whichCard, totalTurnCount: t.totalTurns } };
  }
  const sendTurn = (t, cardEvent = false, whichCard = false, taken = null) => emit(t, 'remainingCardsAndTurn', turnAndCard(t, cardEvent, whichCard, taken));
  const sendPlayers = (t) => emit(t, 'playerObject', playerObject(t, running(t)));

  // ---- seating ----
  function newTable(room, opts) {
    let tableId; // public ids have 9 digits, room codes 6 (the client shows shorter ids as PVT-)
    do tableId = String(Math.floor((opts.private ? 1e5 : 1e8) + Math.random() * (opts.private ? 9e5 : 9e8)));
    while (tables.has(tableId));
    const type = room.gameType || 'Point';
    const t = { tableId, roomId: room.roomId, type, size: opts.size, fee: opts.fee,
      limit: Number(room.gameOrPoint) || (type === 'Pool' ? 101 : type === 'Deal' ? 2 : 1),
      commission: Number(room.adminCommission) || 0, firstDrop: Number(room.firstDropPoint) || 20, middleDrop: Number(room.middleDropPoint) || 40,
      private: !!opts.private, players: [], state: 'waiting', round: 0, gen: 0, timer: null, stack: [], open: [], rematch: new Set() };
    tables.set(tableId, t);
    store.tables.set(tableId, t); // for the test-only route /test/table
    return t;
  }
  function seat(t, socket, userId, userName) {
    const u = store.getUser(userId) || {};
    const p = { userId: Number(userId), userName: userName || u.userName || u.name || 'Player' + userId, bot: false, total: 0, cards: [], discards: [] };
    t.players.push(p);
    bind(t, socket, p);
    socket.emit('joinRoomMessage', 'Table join success');
    emit(t, 'playerObject', playerObject(t, false));
    return p;
  }
  function bind(t, socket, p) {
    socket.join(roomOf(t));
    (socket.data.tables = socket.data.tables || new Set()).add(t.tableId);
    p.sid = socket.id;
  }
  function busyElsewhere(socket, userId, roomId) { // the same user seated at a live table of this room from another live connection
    for (const t of tables.values()) {
      const p = findPlayer(t, userId);
      if (t.roomId === roomId && t.state !== 'over' && p && !p.left && p.sid !== socket.id && io.sockets.sockets.has(p.sid)) return true;
    }
    return false;
  }
  function waitForPlayers(t, secs) { // at 0 public tables fill the empty seats with bots; a room code needs two players
    countdown(t, secs, (s) => emit(t, 'waitingCountdown', s), () => {
      if (t.private && t.players.length < 2) { emit(t, 'playerObject', []); return closeTable(t); }
      while (!t.private && t.players.length < t.size) {
        const used = t.players.map((p) => p.userName), id = nextBotId++;
        t.players.push({ userId: id, userName: BOT_NAMES.find((x) => !used.includes(x)) || 'Bot' + id, bot: true, total: 0, cards: [], discards: [] });
      }
      begin(t);
    });
  }

  // ---- rounds ----
  function begin(t) { // all seats taken: entry fees, toss, then the first deal
    stop(t);
    t.state = 'toss';
    for (const p of t.players) p.total = t.type === 'Deal' ? 80 * t.limit : 0;
    if (t.type !== 'Point') for (const p of t.players) money(t, p, -t.fee, 'Entry Fee');
    emit(t, 'playerObject', playerObject(t, false));
    const arrayTurn = t.players.map((p) => ({ num: 2 + Math.floor(Math.random() * 13), type: 1 + Math.floor(Math.random() * 4), userName: p.userName, userId: p.userId }));
    let w = 0; // the highest number, then the highest suit, the first of equals (as the client reads the toss)
    arrayTurn.forEach((a, i) => { if (a.num > arrayTurn[w].num || (a.num === arrayTurn[w].num && a.type > arrayTurn[w].type)) w = i; });
    t.first = w;
    emit(t, 'tosData', { arrayTurn });
    after(t, TOSS_MS, () => deal(t));
  }
  function deal(t) {
    stop(t);
    if (!humans(t).some((h) => !h.left && io.sockets.sockets.has(h.sid))) return closeTable(t); // nobody is watching any more
    t.round++;
    t.state = 'playing';
    t.totalTurns = 0;
    t.declarer = null;
    const deck = shuffledDecks();
    for (const p of t.players) {
      Object.assign(p, { dealt: !p.out && !p.left, dropped: null, wrongShow: false, misses: 0, turns: 0, picked: null, submitted: null, points: 0, cards: [], discards: [] });
      if (p.dealt) p.cards = deck.splice(0, 13);
    }
    t.wild = deck.pop();
    t.open = [{ card: deck.pop(), owner: null }];
    t.stack = deck;
    if (t.round > 1 || !t.players[t.first].dealt) t.first = next(t, t.first);
    t.turn = t.first;
    t.dealer = prev(t, t.first);
    emit(t, 'jocker', card(t.wild));
    sendTurn(t);
    emit(t, 'playerObject', playerObject(t, true));
    after(t, DEAL_MS, () => startTurn(t, t.first)); // the client's deal animation
  }
  function next(t, i) { for (let k = 1; k <= t.players.length; k++) { const x = (i + k) % t.players.length; if (inRound(t.players[x])) return x; } return i; }
  function prev(t, i) { for (let k = 1; k <= t.players.length; k++) { const x = (i - k + 2 * t.players.length) % t.players.length; if (inRound(t.players[x])) return x; } return i; }

  // ---- turns ----
  function startTurn(t, i) {
    const p = t.players[i];
    t.turn = i;
    p.turns++;
    p.picked = null;
    countdown(t, TURN, (s) => emit(t, 'cardDropTimeCount', s, p.userId, TURN), () => timeOut(t, p));
    if (p.bot) after(t, BOT_PICK_MS, () => botPick(t, p));
  }
  function passTurn(t, p, cardEvent) { // announce the next player's turn; the stack is refilled from the discards when it runs low
    t.totalTurns++;
    t.turn = next(t, t.players.indexOf(p));
    if (t.stack.length < 3 && t.open.length > 1) {
      const keep = t.open.pop();
      t.stack = shuffle(t.open.map((o) => o.card).concat(t.stack));
      t.open = [keep];
      emit(t, 'shuffleCards', true);
    }
    sendTurn(t, cardEvent, false);
    startTurn(t, t.turn);
  }
  function toPile(t, p, c) { t.open.push({ card: c, owner: p }); p.discards.push({ card: c, taken: false }); }
  function putBack(t, p) { // a picked card that was not discarded goes on the discard pile, as the client puts it back
    if (p.cards.length <= 13) return false;
    toPile(t, p, p.cards.pop());
    return true;
  }
  function timeOut(t, p) { // a missed turn; the third one in a row drops the player
    p.misses++;
    const back = putBack(t, p);
    if (p.misses >= 3) return fold(t, p, null);
    passTurn(t, p, back ? 'dropCard' : false);
  }
  function pick(t, p, from) {
    if (t.state !== 'playing' || t.players[t.turn] !== p || p.cards.length !== 13) return;
    let taken = null, c;
    if ((from === 'openCard' || !t.stack.length) && t.open.length) {
      from = 'openCard';
      taken = t.open.pop();
      c = taken.card;
      const d = taken.owner && taken.owner.discards.find((x) => x.card === c && !x.taken);
      if (d) d.taken = true;
    } else { from = 'nextcard'; c = t.stack.pop(); }
    if (!c) return;
    p.cards.push(c);
    p.picked = from;
    sendTurn(t, 'getCard', from, taken && c);
  }
  function takeFromHand(p, c) {
    let i = p.cards.findIndex((x) => c && x.cardIndex === Number(c.cardIndex));
    if (i < 0) i = p.cards.findIndex((x) => c && x.cardNumber === Number(c.cardNumber) && x.cardTypeValue === Number(c.cardTypeValue));
    return i < 0 ? null : p.cards.splice(i, 1)[0];
  }
  function discard(t, p, c) {
    if (t.state !== 'playing' || t.players[t.turn] !== p || p.cards.length !== 14) return;
    const got = takeFromHand(p, c);
    if (!got) return;
    toPile(t, p, got);
    p.misses = 0;
    passTurn(t, p, 'dropCard');
  }
  function fold(t, p, submitted) { // drop: 20 in the player's first turn, 40 later (or the room's values)
    p.dropped = p.turns <= 1 ? 'first' : 'middle';
    p.points = p.dropped === 'first' ? t.firstDrop : t.middleDrop;
    p.submitted = submitted || flat(arrange(p.cards, t.wild).groups, 'drop');
    sendPlayers(t);
    afterLeaving(t, p);
  }
  function afterLeaving(t, p) { // someone is out of this round: end it, or pass the turn when it was theirs
    if (!humans(t).some((h) => !h.left)) return closeTable(t);
    if (t.state !== 'playing') return;
    const rest = active(t);
    if (rest.length <= 1) return endRound(t, rest[0] || p);
    if (t.players[t.turn] === p) passTurn(t, p, putBack(t, p) ? 'dropCard' : false);
  }

  // ---- show: the declarer arranges in SHOW seconds (showTime), then the others in SHOW seconds (showCardTime) ----
  function show(t, p, c, action) {
    if (t.state !== 'playing' || t.players[t.turn] !== p || p.cards.length !== 14) return;
    const got = takeFromHand(p, c);
    if (!got) return;
    t.state = 'show';
    t.declarer = p;
    t.showCard = got;
    t.showAction = action || p.picked || '';
    if (p.bot) {
      p.submitted = flat(arrange(p.cards, t.wild).groups, '');
      return judge(t, p, 0);
    }
    countdown(t, SHOW, (s) => emit(t, 'showTime', s, showInfo(t)), () => { // no groups came: the server arranges the hand
      const a = arrange(p.cards, t.wild);
      p.submitted = flat(a.groups, '');
      judge(t, p, a.points);
    });
  }
  const showInfo = (t) => Object.assign({ userId: t.declarer.userId, playerAction: t.showAction }, card(t.showCard));
  function judge(t, p, points) {
    if (points > 0) { // wrong show: 80 points and out of the round; the shown card goes on the discard pile
      stop(t);
      p.wrongShow = true;
      p.points = 80;
      p.submitted.cardGroup.result = 'wrongShow';
      toPile(t, p, t.showCard);
      t.state = 'playing';
      t.declarer = null;
      sendPlayers(t);
      const rest = active(t);
      return rest.length <= 1 ? endRound(t, rest[0] || p) : passTurn(t, p, false);
    }
    t.state = 'submit';
    p.points = 0;
    for (const b of active(t)) if (b.bot && b !== p) { const a = arrange(b.cards, t.wild); b.points = Math.min(80, a.points || 2); b.submitted = flat(a.groups, ''); }
    countdown(t, SHOW, (s) => emit(t, 'showCardTime', s, showInfo(t)), () => endRound(t, p));
    checkSubmitted(t);
  }
  function submit(t, p, d) {
    const sub = submission(d, String((d.cardGroup && d.cardGroup.result) || ''));
    const point = Math.max(0, Number(d.point) || 0);
    if (t.state === 'show' && t.declarer === p && !p.submitted) {
      p.submitted = sub;
      return judge(t, p, sub.cardGroup.result.includes('wrongShow') ? Math.max(point, 1) : point);
    }
    if (t.state === 'submit' && inRound(p) && p !== t.declarer && !p.submitted) {
      p.submitted = sub;
      p.points = Math.min(80, point);
      checkSubmitted(t);
    }
  }
  function checkSubmitted(t) {
    if (active(t).every((p) => p.submitted)) after(t, END_MS, () => endRound(t, t.declarer));
  }

  // ---- results ----
  function endRound(t, winner) {
    stop(t);
    for (const p of t.players) {
      if (!p.dealt) continue;
      if (p === winner) p.points = 0;
      else if (p.left && !p.dropped && !p.wrongShow) p.points = 80;
      else if (inRound(p) && !p.submitted) p.points = Math.min(80, arrange(p.cards, t.wild).points || 2);
      if (!p.submitted) p.submitted = flat(arrange(p.cards, t.wild).groups, '');
    }
    const losers = t.players.filter((p) => p.dealt && p !== winner);
    const sum = losers.reduce((s, p) => s + p.points, 0);
    if (t.type === 'Pool') for (const p of t.players) { if (p.dealt) p.total += p.points; if (p.total >= t.limit) p.out = true; }
    if (t.type === 'Deal') { for (const p of losers) p.total -= p.points; winner.total += sum; }
    const standing = t.players.filter((p) => !p.out && !p.left);
    const over = t.type === 'Point' || standing.length <= 1 || (t.type === 'Deal' && t.round >= t.limit);
    let champ = winner; // Deal: the highest total after the last deal; Pool: the last player under the limit
    if (over && t.type === 'Deal') champ = standing.reduce((b, p) => (p.total > b.total ? p : b), standing[0] || winner);
    if (over && t.type === 'Pool') champ = standing[0] || winner;
    const amounts = new Map(), cut = (x) => x * (1 - t.commission / 100);
    if (t.type === 'Point') { // gameOrPoint is the value of a point
      for (const p of losers) { amounts.set(p, p.points * t.limit); money(t, p, -p.points * t.limit, 'Points Lost'); }
      amounts.set(winner, cut(sum * t.limit));
      money(t, winner, cut(sum * t.limit), 'Winning');
    } else if (over) {
      const prize = cut(t.fee * t.players.length);
      for (const p of t.players) amounts.set(p, p === champ ? prize : t.fee);
      money(t, champ, prize, 'Winning');
    }
    const allLeft = t.players.every((p) => p === winner || p.left);
    const results = t.players.map((p) => ({
      userId: p.userId, userName: p.userName, gamePoints: p.dealt ? p.points : 0,
      // POINT: the client shows (int)(totalPoints * 10), so a tenth of the points, nudged up against float truncation
      totalPoints: t.type === 'Point' ? (((p.dealt ? p.points : 0) + 0.05) / 10).toFixed(3) : String(p.total),
      winningAmount: (amounts.get(p) || 0).toFixed(2), message: allLeft && p === winner ? 'All players are left' : '',
      isWinner: p === (over ? champ : winner), isReJoin: !!p.rejoined, isSplit: false,
      isFirstDrop: p.dropped === 'first', isMiddleDrop: p.dropped === 'middle', splitAmount: null,
      cardGroup: p.dealt ? p.submitted.cardGroup : null, cards: p.dealt ? p.submitted.cards : [], jocker: card(t.wild),
    }));
    t.state = over ? 'over' : 'result';
    emit(t, 'tableResults', results);
    if (!over) return countdown(t, NEXT_ROUND, (s) => { emit(t, 'tableResults', results); emit(t, 'nextRoundTime', s); }, () => deal(t));
    const ti = { Point: 0, Deal: 1, Pool: 2 }[t.type];
    for (const p of humans(t)) {
      const prog = store.progress(p.userId);
      prog.totalMatches[ti]++;
      if (p === champ) prog.winMatches[ti]++;
      store.addGameHistory(p.userId, { tableId: t.tableId, gameType: t.type === 'Point' ? 'Point 0' : t.type === 'Deal' ? 'Bestof ' + t.limit : 'Pool ' + t.limit,
        betValue: t.fee, isWin: p === champ ? 'Win' : 'Loss', winOrLossAmount: (amounts.get(p) || 0).toFixed(2), dateAndTime: new Date().toISOString() });
    }
    countdown(t, GAME_OVER, (s) => { emit(t, 'tableResults', results); emit(t, 'gameOverTime', s); }, () => closeTable(t));
  }
  function closeTable(t) { stop(t); t.state = 'over'; tables.delete(t.tableId); store.tables.delete(t.tableId); io.in(roomOf(t)).socketsLeave(roomOf(t)); }

  // ---- bots: take the open card when it lowers the loose points, discard the loosest card, declare a valid hand ----
  function botPick(t, p) {
    const top = t.open[t.open.length - 1];
    const canOpen = top && !(isJoker(top.card, t.wild) && t.totalTurns >= 1);
    const withOpen = canOpen && bestDiscard(t, p.cards.concat(top.card));
    pick(t, p, withOpen && withOpen.loose < arrange(p.cards, t.wild, false).points ? 'openCard' : 'nextcard');
    after(t, BOT_DROP_MS, () => {
      const d = bestDiscard(t, p.cards);
      if (d.win) show(t, p, d.card, p.picked); else discard(t, p, d.card);
    });
  }
  function bestDiscard(t, hand) {
    let best = null;
    hand.forEach((c, i) => {
      const l = arrange(hand.filter((_, k) => k !== i), t.wild, false).points;
      if (!best || l < best.loose || (l === best.loose && value(c) > value(best.card))) best = { card: c, loose: l };
    });
    best.win = best.loose === 0 && arrange(hand.filter((c) => c !== best.card), t.wild).points === 0;
    return best;
  }

  // ---- events ----
  io.on('connection', (socket) => {
    const tableOf = (d) => tables.get(String(d.tableId));
    const on = (ev, fn) => socket.on(ev, (d) => { try { fn(d || {}); } catch (e) { console.error('table ' + ev, e); } });
    const player = (d, fn) => { const t = tableOf(d), p = findPlayer(t, d.userId); if (p) fn(t, p); };

    on('joinRoom', (d) => {
      const room = findRoom(d), u = store.getUser(d.userId);
      const size = Number(d.players) || Number(room.players) || 2, fee = Number(d.value) || Number(room.entryFee) || 0;
      if (!u) return socket.emit('joinRoomMessage', 'User not found');
      if (busyElsewhere(socket, d.userId, room.roomId)) return socket.emit('forceLeft', { message: 'Another session is running with same account' });
      const need = room.gameType === 'Pool' || room.gameType === 'Deal' ? fee : (Number(room.gameOrPoint) || 0) * 80;
      if (!practice && need > (Number(u.mainWallet) || 0) + (Number(u.winWallet) || 0)) return socket.emit('joinRoomMessage', 'Insufficient balance to join this table');
      let t = [...tables.values()].find((x) => !x.private && x.state === 'waiting' && x.roomId === room.roomId && x.size === size && x.players.length < size && !findPlayer(x, d.userId));
      const fresh = !t;
      if (fresh) t = newTable(room, { size, fee });
      seat(t, socket, d.userId, d.userName);
      if (t.players.length >= t.size) begin(t); else if (fresh) waitForPlayers(t, WAIT);
    });

    on('createPrivateRoom', (d) => {
      const room = findRoom(d);
      const t = newTable(room, { size: Number(d.players) || Number(room.players) || 2, fee: Number(d.value) || Number(room.entryFee) || 0, private: true });
      socket.emit('getPrivateRoomDetails', { success: 1, tableId: t.tableId, roomId: t.roomId, message: 'Room created' });
    });
    on('getPrivateRoomDetails', (d) => {
      const t = tableOf(d);
      if (!t || !t.private) return socket.emit('getPrivateRoomDetails', { success: 0, message: 'Invalid room code', tableId: String(d.tableId || '') });
      if (t.state !== 'waiting' || t.players.length >= t.size) return socket.emit('getPrivateRoomDetails', { success: 0, message: 'This room is already full', tableId: t.tableId });
      socket.emit('getPrivateRoomDetails', { success: 1, tableId: t.tableId, roomId: t.roomId, message: '' });
    });
    on('joinPrivateRoom', (d) => {
      const t = tableOf(d);
      if (!t || !t.private) return socket.emit('joinRoomMessage', 'Invalid room code');
      if (findPlayer(t, d.userId)) return bind(t, socket, findPlayer(t, d.userId));
      if (t.state !== 'waiting' || t.players.length >= t.size) return socket.emit('joinRoomMessage', 'This room is already full');
      seat(t, socket, d.userId, '');
      if (t.players.length >= t.size) begin(t); else if (t.players.length === 1) waitForPlayers(t, PRIVATE_WAIT);
    });

    on('getCard', (d) => player(d, (t, p) => pick(t, p, d.cardThrow === 'openCard' ? 'openCard' : 'nextcard')));
    on('dropCard', (d) => player(d, (t, p) => discard(t, p, d.card)));
    on('showCards', (d) => player(d, (t, p) => show(t, p, d.showCard, d.action)));
    on('sendShowCards', (d) => player(d, (t, p) => submit(t, p, d)));
    on('dropRound', (d) => player(d, (t, p) => { if (t.state === 'playing' && inRound(p)) fold(t, p, submission(d, 'drop')); }));

    on('sendMessage', (d) => { // to everyone at the table; a bot answers what is not a drop notice
      const t = tableOf(d);
      if (!t) return;
      emit(t, 'sendMessage', { from: String(d.from), to: String(d.to), title: String(d.title || ''), desc: String(d.desc || ''), tableId: t.tableId });
      const bot = t.players.find((p) => p.bot && !p.left);
      if (bot && !String(d.title).includes('drop')) later(CHAT_MS, () => {
        const now = new Date();
        emit(t, 'sendMessage', { from: String(bot.userId), to: String(d.from), title: now.getHours() + ':' + now.getMinutes() + ':' + now.getSeconds(),
          desc: bot.userName + ' : ' + BOT_LINES[Math.floor(Math.random() * BOT_LINES.length)], tableId: t.tableId });
      });
    });
    on('getDiscardDetails', (d) => {
      const t = tableOf(d);
      socket.emit('getDiscardDetails', t ? t.players.map((p) => ({ userId: p.userId,
        allDisCards: p.discards.map((x) => Object.assign(card(x.card), { isRemove: x.taken ? 'Yes' : 'No' })) })) : []);
    });

    on('reMatch', (d) => player(d, (t, p) => { // the bots always agree; the client joins a new table when the countdown ends
      if (t.state !== 'over') return;
      t.rematch.add(p.userId);
      emit(t, 'reMatchDetails', t.players.filter((x) => x.bot || t.rematch.has(x.userId)).map((x) => x.userId));
    }));
    on('userReJoin', (d) => player(d, (t, p) => { // pool: an eliminated player buys back in at the score the client offers
      if (t.type !== 'Pool' || t.state !== 'result' || !p.out || p.left) return;
      p.out = false;
      p.rejoined = true;
      p.total = Math.max(0, Math.min(t.limit - 1, Number(d.points) || 0));
      money(t, p, -t.fee, 'Rejoin Fee');
    }));
    on('userReconnect', (d) => {
      const t = tableOf(d), p = findPlayer(t, d.userId);
      if (!p || p.left) return socket.emit('userReconnectMsg', { message: 'Match Data not found', isGameOver: true });
      socket.emit('userReconnectMsg', { message: 'Reconnect Success', isGameOver: t.state === 'over', tableId: t.tableId });
      if (typeof d.userId !== 'string') return; // the lobby's table checker asks with a number and only wants the answer
      bind(t, socket, p);
      if (!running(t)) return socket.emit('playerObject', playerObject(t, false));
      socket.emit('jocker', card(t.wild));
      socket.emit('playerObject', playerObject(t, true));
      socket.emit('remainingCardsAndTurn', turnAndCard(t, false, false));
    });
    on('leftFromTable', (d) => player(d, (t, p) => {
      socket.leave(roomOf(t));
      if (t.state === 'waiting') {
        t.players.splice(t.players.indexOf(p), 1);
        return t.players.length ? emit(t, 'playerObject', playerObject(t, false)) : closeTable(t);
      }
      if (p.left) return;
      p.left = true;
      if (running(t)) sendPlayers(t);
      if (t.state === 'playing') return afterLeaving(t, p);
      if (!humans(t).some((h) => !h.left)) return closeTable(t);
      if (t.state === 'submit') checkSubmitted(t); // a declarer who leaves is judged when the show countdown ends
    }));
    socket.on('disconnect', () => { // a player still waiting for opponents gives the seat up; seated players keep theirs
      for (const id of socket.data.tables || []) {
        const t = tables.get(id), p = t && t.state === 'waiting' && t.players.find((x) => x.sid === socket.id);
        if (!p) continue;
        t.players.splice(t.players.indexOf(p), 1);
        if (t.players.length) emit(t, 'playerObject', playerObject(t, false)); else closeTable(t);
      }
    });
  });

  return new Promise((resolve, reject) => {
    server.on('error', reject).listen(port, '127.0.0.1', () => { console.log(`ready: ${practice ? 'practice' : 'cash'} tables on 127.0.0.1:${port}`); resolve(server); });
  });
}

module.exports = { start };
