// Stand-in for the game servers' database: in-memory users, rooms and records shared by rest.js and table.js.
const speed = Number(process.env.RUMMY_SERVER_SPEED) || 1;
const users = new Map();                       // String(userId) -> user
const transactions = new Map(), history = new Map(), progresses = new Map();
let nextId = 1000;
const newId = () => nextId++;
const now = () => new Date().toISOString().replace('T', ' ').slice(0, 19); // "YYYY-MM-DD HH:mm:ss" UTC

const getUser = (userId) => users.get(String(userId));
function adjust(userId, deltas) {
  const u = getUser(userId);
  if (u) for (const k in deltas) u[k] = Math.round(((Number(u[k]) || 0) + Number(deltas[k])) * 100) / 100;
  return u;
}
function listOf(map, userId) { const k = String(userId); if (!map.has(k)) map.set(k, []); return map.get(k); }
// tx: {type ("Withdraw", "Deposit", "Game"...), paymentType, amount, orderId, status}; oldest first
function addTransaction(userId, tx) {
  const t = Object.assign({ type: 'Game', paymentType: '', amount: 0, orderId: String(newId()), status: 'Success', created: now() }, tx);
  listOf(transactions, userId).push(t);
  return t;
}
// record: {tableId, gameType ("Point 0", "Bestof 2", "Pool 101"...), betValue, isWin ("Win"/"Loss"), winOrLossAmount}; newest first
function addGameHistory(userId, record) {
  const r = Object.assign({ tableId: '', gameType: '', betValue: 0, isWin: 'Loss', winOrLossAmount: 0, dateAndTime: now() }, record);
  listOf(history, userId).unshift(r);
  return r;
}
// {totalMatches, winMatches} indexed POINT, DEAL, POOL; runningGames is what the game stores with updateplayerProgress
function progress(userId) {
  const k = String(userId);
  if (!progresses.has(k)) progresses.set(k, { totalMatches: [0, 0, 0], winMatches: [0, 0, 0], runningGames: [] });
  return progresses.get(k);
}
const wait = (ms) => new Promise((r) => setTimeout(r, ms / speed));
const later = (ms, fn) => setTimeout(fn, ms / speed);

// The rooms of getRoomDetails (fields of the game's RoomData). gameOrPoint: rupees per point (Point), deals (Deal),
// pool limit (Pool). Point rooms' entryFee is what a seat needs (80 points). The lobby's free tab plays these same
// rooms with isFree set by the game (practice server, chips); its cash and friends tabs filter on gameVisible.
const rooms = [];
function room(gameType, roomTitle, gameOrPoint, entryFee, players, gameVisible, drops = [20, 40]) {
  rooms.push({ roomTitle, roomId: rooms.length + 1, status: 'Active', players, gameType, firstDropPoint: drops[0],
    middleDropPoint: drops[1], adminCommission: 10, entryFee, gameVisible, gameOrPoint, connectType: 'Random',
    currentRound: 0, gameMode: 0, isRoomJoiner: false, isFree: false });
}
for (const p of [2, 6]) for (const v of [0.25, 0.5, 1, 5]) room('Point', 'Point Rummy', v, v * 80, p, v === 5 ? 'Online' : 'Both');
for (const d of [2, 3]) for (const fee of [10, 50, 100]) room('Deal', 'Deal ' + d, d, fee, 2, 'Both');
for (const [limit, drops] of [[101, [20, 40]], [201, [25, 50]]])
  for (const p of [2, 6]) for (const fee of [10, 50, 100]) room('Pool', 'Pool ' + limit, limit, fee, p, fee === 100 ? 'Private' : 'Both', drops);
room('Pool', 'Pool 101', 101, 10, 4, 'Both'); // a seat count that only one pool limit has

module.exports = { users, getUser, adjust, addTransaction, addGameHistory, progress, rooms, speed, wait, later,
  transactions, history, newId, now };
