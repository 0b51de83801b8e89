// Stand-in for the game's servers: REST API on 3001, the PHP paths on 80, socket.io tables on 3002 (cash) and 3011 (practice).
const http = require('http');
const { handle } = require('./rest');
const store = require('./store');

const listen = (port, what) => new Promise((resolve, reject) => {
  const server = http.createServer(handle).on('error', reject);
  server.listen(port, '127.0.0.1', () => { console.log(`ready: ${what} on 127.0.0.1:${port}`); resolve(); });
});

let table = null;
try { table = require('./table.js'); } catch (e) {
  if (e.code !== 'MODULE_NOT_FOUND' || !String(e.message).startsWith("Cannot find module './table.js'")) throw e;
  console.log('table.js is missing: no table servers');
}
const starts = [listen(3001, 'REST API'), listen(80, 'PHP server')];
if (table && typeof table.start === 'function')
  starts.push(table.start(3002, { practice: false }), table.start(3011, { practice: true }));
Promise.all(starts).then(() => console.log(`server ready (speed ${store.speed})`),
  (e) => { console.error('server failed to start:', e.message); process.exit(1); });
