// Stand-in for the game's REST API (port 3001) and PHP server (port 80): accounts, OTPs, profile, KYC, wallet, support, rooms, offers.
const fs = require('fs'), path = require('path'), zlib = require('zlib');
const S = require('./store');
const { users, getUser } = S;

const SMS_SENDER = 'ELNEBEX', SMS_MS = 1000, MIN_WITHDRAW = 100, KYC_REVIEW_MS = 10000;
const PHP = '/cardgame/new/phpApi/index.php/', OFFERS = '/cardgame/new/admin/uploads/activeOffer/';
const PROFILES = '/cardgame/new/admin/uploads/profile/', ADD_CASH = PHP + 'AddCash/action/';
// what getSettings answers; the version is the game's own (its Application.version) unless a test changes it
const settings = { version: process.env.RUMMY_APP_VERSION || '1.0', apk: '', maintainance: 'No', maintainanceMsg: '' };
const support = new Map(), images = new Map();   // userId -> messages; image name -> PNG bytes
const offers = [
  { title: 'Welcome Offer', description: 'Add cash for the first time and get a 10% bonus.', image: 'welcome.png', rgb: [200, 60, 40] },
  { title: 'Weekend Pool Rush', description: 'Play Pool 101 tables this weekend for bonus rewards.', image: 'weekend.png', rgb: [40, 120, 200] },
  { title: 'Refer and Earn', description: 'Share your referral code and earn a bonus on each sign-up.', image: 'refer.png', rgb: [40, 160, 80] },
];

const ok = (message, extra) => Object.assign({ success: 1, status: true, message }, extra);
const fail = (message, extra) => Object.assign({ success: 0, status: false, message }, extra);
const find = (pred) => [...users.values()].find(pred);
const byMobile = (m) => find((u) => u.mobile === String(m ?? ''));
const byEmail = (e, except) => e && find((u) => u !== except && u.emailId.toLowerCase() === String(e).toLowerCase());
const money = (n) => Math.round(n * 100) / 100;
const verified = (s) => s === 'Verified';

// a text message, sent a moment after the reply (as a real text arrives): printed, and dropped as {"S","M"} JSON
// into RUMMY_SMS_INBOX for the device stand-in to deliver
let smsCount = 0;
function sms(mobile, text) {
  S.later(SMS_MS, () => {
    console.log(`[sms] ${SMS_SENDER} -> ${mobile}: ${text}`);
    const dir = process.env.RUMMY_SMS_INBOX;
    if (!dir) return;
    fs.mkdirSync(dir, { recursive: true });
    const name = `${Date.now()}-${String(++smsCount).padStart(6, '0')}`, tmp = path.join(dir, `.${name}.tmp`);
    fs.writeFileSync(tmp, JSON.stringify({ S: SMS_SENDER, M: text }));
    fs.renameSync(tmp, path.join(dir, `${name}.json`));
  });
}
// a new OTP for the user; the latest one stays valid (the game logs in again with the OTP it kept)
function sendOtp(u, deviceId, byMail) {
  u.otp = String(100000 + Math.floor(Math.random() * 900000));
  u.otpDeviceId = deviceId || '';
  const text = `Your OTP is ${u.otp}. Do not share it with anyone.`;
  if (byMail) console.log(`[mail] -> ${u.emailId}: ${text}`); else sms(u.mobile, text);
}

function kycData(u) {
  const k = u.kyc, both = verified(k.is_aadharVerified) && verified(k.is_panVerified);
  const kyc_status = both ? 'Verified' : k.is_aadharVerified || k.is_panVerified ? 'Pending' : '';
  return Object.assign({}, k, { kyc_status });
}
function userResult(u, host) {
  const cash = money(u.mainWallet + u.winWallet);
  return { userId: u.userId, userName: u.userName, emailId: u.emailId, mobile: u.mobile, countryName: u.countryName,
    profile_img: u.profileImage ? `http://${host}${PROFILES}${u.profileImage}` : '', socialId: u.socialId,
    referalCode: u.referalCode, availableBalance: money(cash + u.bonus), coins: cash, mainWallet: u.mainWallet,
    winWallet: u.winWallet, bonus: u.bonus, name: u.name, dob: u.dob, gender: u.gender, city: u.city, state: u.state,
    pincode: u.pincode, kycStatus: kycData(u).kyc_status };
}

// ---- accounts
function signUp(b) {
  const fb = /facebook/i.test(b.registrationType || ''), mobile = String(b.mobile || ''), email = String(b.email || '');
  const no = (m) => fail(m, { lastId: 0 });
  if (!/^\d{10}$/.test(mobile)) return no('Please enter a valid mobile number');
  if (byMobile(mobile)) return no('Mobile number is already registered');
  if (byEmail(email)) return no('Email id is already registered');
  if (fb && (!b.socialId || find((u) => u.socialId === String(b.socialId)))) return no('This Facebook account is already registered');
  if (!fb && String(b.password || '').length < 6) return no('Password must contain at least 6 characters');
  const referrer = b.referalCode ? find((u) => u.referalCode === String(b.referalCode).toUpperCase()) : null;
  if (b.referalCode && !referrer) return no('Invalid referral code');
  const userId = S.newId();
  const u = { userId, userName: String(b.userName || ''), name: '', mobile, emailId: email, password: String(b.password || ''),
    countryName: String(b.countryName || ''), dob: '', gender: '', city: '', state: '', pincode: '', profileImage: '',
    mainWallet: 0, winWallet: 0, bonus: 0, coins: 10000, socialId: fb ? String(b.socialId) : '', referalCode: 'RUM' + userId,
    referredBy: referrer ? referrer.userId : '', isBlocked: false, isOtpVerified: false, deviceId: String(b.deviceId || ''),
    device: { name: b.deviceName, os: b.deviceOs, ram: b.deviceRam, model: b.deviceModel, processor: b.deviceProcessor },
    kyc: { adharCard_no: '', is_aadharVerified: '', panCard_no: '', is_panVerified: '', accno: '', acc_holderName: '',
      ifsc: '', bank_name: '', bank_city: '', is_bankVerified: '' } };
  users.set(String(userId), u);
  sendOtp(u, u.deviceId);
  return ok('OTP is sent to your mobile number', { lastId: userId });
}

function login(b, ctx) {
  let u;
  if (String(b.isOtpLogin) === 'true') {
    u = byMobile(b.mobile);
    if (!u || !u.otp || u.otp !== String(b.otp)) return fail('Invalid mobile number or OTP');
    if (u.otpDeviceId && b.deviceId && u.otpDeviceId !== String(b.deviceId)) return fail('Device Id not matched, please request the OTP on this device');
    u.isOtpVerified = true;
  } else if (/facebook/i.test(b.loginType || '')) {
    u = b.socialId && find((x) => x.socialId === String(b.socialId));
    if (!u) return fail('No account is linked to this Facebook id, please register your mobile number');
  } else {
    u = byMobile(b.mobile);
    if (!u || u.password !== String(b.password)) return fail('Invalid mobile number or password');
  }
  if (u.isBlocked) return fail('User is blocked by admin');
  if (!u.isOtpVerified) return fail('User Not Verified', { result: { userId: u.userId, mobile: u.mobile } });
  if (b.deviceId) u.deviceId = String(b.deviceId);
  u.loggedIn = true;
  return ok('Login successful', { result: userResult(u, ctx.host) });
}

function otpVerify(b) {
  const u = byMobile(b.mobile);
  if (!u) return fail('Invalid User');
  if (!u.otp || u.otp !== String(b.otp)) return fail('Invalid OTP, please try again');
  u.isOtpVerified = true;
  return ok('Otp verified successfully');
}
function resendOtp(b) {
  const u = byMobile(b.mobile);
  if (!u) return fail('Invalid User');
  sendOtp(u, u.otpDeviceId);
  return ok(`OTP is sent to ${u.mobile}`);
}
function getOtpForLogin(b) {
  const u = byMobile(b.mobile);
  if (!u) return fail('This mobile number is not registered');
  sendOtp(u, b.deviceId);
  return ok('OTP is sent to your mobile number');
}
function forgotPassword(b) {
  const key = String(b.emailId || '').trim(), u = byMobile(key) || byEmail(key);
  if (!key || !u) return fail('No account found for ' + key);
  u.password = Math.random().toString(36).slice(2, 10);
  sms(u.mobile, `Your new password is ${u.password}. Please change it after you log in.`);
  return ok('A new password is sent to your registered mobile number');
}
function changePassword(b) {
  const u = getUser(b.userId);
  if (!u) return fail('Invalid User');
  if (u.password !== String(b.oldPassword)) return fail('Old password is wrong');
  if (String(b.newPassword || '').length < 6) return fail('Password must contain at least 6 characters');
  if (b.newPassword !== b.confirmPassword) return fail('Password does not match');
  u.password = String(b.newPassword);
  return ok('Password changed successfully');
}
function changeEmail(b) {
  const old = String(b.old_emailId || '').toLowerCase(), email = String(b.updated_emailId || '');
  const u = find((x) => x.emailId.toLowerCase() === old && x.password === String(b.password));
  if (!u) return fail('Invalid email id or password');
  if (!/^[^@\s]+@[^@\s]+\.[^@\s]+$/.test(email)) return fail('Please enter a valid email id');
  if (byEmail(email, u)) return fail('Email id is already registered');
  u.emailId = email;
  if (u.isOtpVerified) console.log(`[mail] -> ${email}: Your email id is updated.`); else sendOtp(u, u.otpDeviceId, true);
  return ok('Email id updated, OTP is sent on your mail id');
}
function updateProfile(b, ctx) {
  const u = getUser(b.userId);
  if (!u) return fail('Invalid User');
  const v = { userName: b.userName ?? b.user_name, emailId: b.emailId ?? b.email, mobile: b.mobile,
    countryName: b.countryName ?? b.country_name, dob: b.dob ?? b.date_of_birth, name: b.name, gender: b.gender,
    city: b.city, state: b.state, pincode: b.pincode };
  if (v.mobile !== undefined && v.mobile !== u.mobile && (!/^\d{10}$/.test(v.mobile) || byMobile(v.mobile)))
    return fail('Mobile number is invalid or already registered');
  if (byEmail(v.emailId, u)) return fail('Email id is already registered');
  for (const k in v) if (v[k] !== undefined) u[k] = String(v[k]);
  const img = ctx.files.profileImage;
  if (img && img.length) images.set(u.profileImage = `user-${u.userId}-${Date.now()}.png`, img);
  return ok('Profile updated successfully');
}
function logout(b) {
  const u = getUser(b.userId);
  if (!u) return fail('Invalid User');
  u.loggedIn = false;
  return ok('Logged out successfully');
}

// ---- settings, rooms, progress
const getSettings = () => [Object.assign({}, settings)];
const getGameVersion = () => ok('', { version: settings.version });
const getApiToken = () => ok('', { token: Math.random().toString(36).slice(2) });
const getTournaments = () => ok('', { data: [] });
const getRoomDetails = () => ok('', { userObject: S.rooms });
function getPlayerProgress(b) {
  if (!getUser(b.userId)) return fail('Invalid User', { data: [] });
  return ok('', { data: [{ userId: String(b.userId), playerProgress: JSON.stringify(S.progress(b.userId)) }] });
}
function updatePlayerProgress(b) {
  if (!getUser(b.userId)) return fail('Invalid User');
  let p = b.playerProgress;
  if (typeof p === 'string') try { p = JSON.parse(p); } catch { p = null; }
  if (p && Array.isArray(p.runningGames)) S.progress(b.userId).runningGames = p.runningGames;
  return ok('Player progress updated');
}
function updateGameTable(b) {
  const u = getUser(b.userId);
  if (!u) return fail('Invalid User');
  u.sessionTables = b;
  return ok('Game table updated');
}

// ---- KYC
function getKyc(b) {
  const u = getUser(b.userId);
  if (!u) return fail('Invalid User', { data: {}, result: {} });
  const data = kycData(u);
  return ok('', { data, result: { kycStatus: data.kyc_status } });
}
const isPng = (b64) => Buffer.from(String(b64 || ''), 'base64').subarray(0, 8).equals(Buffer.from([137, 80, 78, 71, 13, 10, 26, 10]));
function addKyc(b) {
  const u = getUser(b.userId);
  if (!u) return fail('Invalid User');
  const k = u.kyc, parts = [];
  if (b.aadharNo) {
    if (!/^\d{12}$/.test(b.aadharNo)) return fail('Please enter a valid Aadhaar number');
    if (!isPng(b.aadharFrontImg) || !isPng(b.aadharBackImg)) return fail('Please upload both sides of your Aadhaar card');
    Object.assign(k, { adharCard_no: String(b.aadharNo), is_aadharVerified: 'Pending', aadharName: b.aadharUserName });
    parts.push('is_aadharVerified');
  }
  if (b.panNo) {
    if (!/^[A-Z]{5}\d{4}[A-Z]$/i.test(b.panNo)) return fail('Please enter a valid PAN number');
    if (!isPng(b.panImg)) return fail('Please upload your PAN card');
    Object.assign(k, { panCard_no: String(b.panNo).toUpperCase(), is_panVerified: 'Pending', panName: b.panUserName });
    parts.push('is_panVerified');
  }
  if (b.accno) {
    if (!/^[A-Z]{4}0[A-Z0-9]{6}$/i.test(b.ifsc || '')) return fail('Please enter a valid IFSC code');
    Object.assign(k, { accno: String(b.accno), acc_holderName: String(b.accHolderName || ''), ifsc: String(b.ifsc).toUpperCase(),
      bank_name: String(b.bankName || ''), bank_city: String(b.bankCity || ''), is_bankVerified: 'Pending' });
    parts.push('is_bankVerified');
  }
  if (!parts.length) return fail('Please enter your KYC details');
  // the review: what was submitted is verified after a while
  S.later(KYC_REVIEW_MS, () => parts.forEach((p) => { if (k[p] === 'Pending') k[p] = 'Verified'; }));
  return ok('kyc added succesfully');
}

// ---- wallet
function getWithdrawAmountLimit(b) {
  const u = getUser(b.userId);
  return u ? ok('', { minLimit: MIN_WITHDRAW, maxLimit: u.winWallet }) : fail('Invalid User');
}
function addWithdrawAmount(b) {
  const u = getUser(b.userId), no = (m) => fail(m, { msg: m });
  if (!u) return no('Invalid User');
  if (u.isBlocked) return no('User is blocked by admin');
  if (!verified(kycData(u).kyc_status)) return no('Please complete your KYC verification to withdraw your winnings');
  if (b.paymentType !== 'paytm' && !verified(u.kyc.is_bankVerified)) return no('Please submit your bank details to withdraw by bank');
  const amount = Number(b.withdrawAmount), orderId = String(b.orderId || '');
  if (!(amount >= MIN_WITHDRAW)) return no('Minimum withdraw limit is ' + MIN_WITHDRAW);
  if (amount > u.winWallet) return no('Insufficient balance');
  if (!orderId || (S.transactions.get(String(u.userId)) || []).some((t) => t.orderId === orderId)) return no('Invalid order id');
  S.adjust(u.userId, { winWallet: -amount });
  S.addTransaction(u.userId, { type: 'Withdraw', paymentType: String(b.paymentType || 'bank'), amount, orderId, status: 'Pending', mobile: b.userMobileNo });
  return ok('Withdraw request submitted successfully', { msg: 'Withdraw request submitted successfully' });
}
function cancelWithdrawAmount(b) {
  const tx = (S.transactions.get(String(b.userId)) || [])
    .find((t) => t.orderId === String(b.orderId) && /Withdraw/.test(t.type) && t.status === 'Pending');
  if (!tx) return fail('No pending withdraw request with this order id', { msg: 'No pending withdraw request with this order id' });
  tx.status = 'Cancelled';
  S.adjust(b.userId, { winWallet: tx.amount });
  return ok('Withdraw request cancelled successfully', { msg: 'Withdraw request cancelled successfully' });
}
function getTransactions(b) {
  if (!getUser(b.userId)) return fail('Invalid User', { response: [] });
  const type = String(b.type || '').toLowerCase(), all = type === '' || type === 'all';
  const list = (S.transactions.get(String(b.userId)) || [])
    .filter((t) => all || t.type.toLowerCase().includes(type) || type.includes(t.type.toLowerCase()));
  return ok('', { response: list });
}
const getGameHistory = (b) => (getUser(b.userId) ? ok('', { result: S.history.get(String(b.userId)) || [] }) : fail('Invalid User', { result: [] }));

// ---- support ("success" 0 is the game's OK for the list)
function getSupport(b) {
  if (!getUser(b.userId)) return { success: 1, status: false, message: 'Invalid User', data: [] };
  return { success: 0, status: true, message: '', data: support.get(String(b.userId)) || [] };
}
function addSupport(b) {
  if (!getUser(b.userId)) return fail('Invalid User');
  if (!String(b.message || '').trim()) return fail('Please enter a message');
  const list = support.get(String(b.userId)) || [], created = S.now(), ticket = list.length / 2 + 1;
  support.set(String(b.userId), list);
  list.push({ type: 'User', message: String(b.message), created },
    { type: 'Admin', message: `We have received your message (ticket #${ticket}) and will reply soon.`, created });
  return ok('Message sent successfully');
}
const getActiveOffer = () => offers.map(({ title, description, image }) => ({ title, description, image }));

// ---- test-only routes
function testCredit(b) {
  const u = S.adjust(b.userId, { mainWallet: Number(b.amount) || 0 });
  if (!u) return fail('Invalid User');
  S.addTransaction(u.userId, { type: 'Deposit', paymentType: 'test', amount: Number(b.amount) || 0 });
  return ok('Credited', { mainWallet: u.mainWallet });
}
function testUser(b) {   // sets fields of a user, e.g. {userId, isBlocked: true}; answers the whole record
  const u = b.userId !== undefined ? getUser(b.userId) : byMobile(b.mobile);
  if (!u) return fail('Invalid User');
  for (const k in b) if (k !== 'userId' && k !== 'kyc') u[k] = b[k];
  Object.assign(u.kyc, b.kyc);
  return ok('Updated', { result: u });
}
const testSettings = (b) => ok('Updated', { settings: Object.assign(settings, b) });
const testTable = (b) => { // leaves b.stack cards in a table's closed deck, so that it runs low
  const t = S.tables && S.tables.get(String(b.tableId));
  if (!t) return fail('Invalid Table');
  t.stack.splice(0, Math.max(0, t.stack.length - Number(b.stack)));
  return ok('Updated', { stack: t.stack.length });
};
const testHistory = (b) => (getUser(b.userId) ? ok('Added', { result: S.addGameHistory(b.userId, b) }) : fail('Invalid User')); // a finished game

const routes = {
  '/getApiToken': getApiToken, '/signUp': signUp, '/login1': login, '/OtpVerify': otpVerify, '/resendOtp': resendOtp,
  '/getGameVersion': getGameVersion, '/forgotPassword': forgotPassword, '/changePassword': changePassword,
  '/GetUserDataByEmail': changeEmail, '/updateProfile': updateProfile, '/getRoomDetails': getRoomDetails,
  '/updateplayerProgress': updatePlayerProgress, '/getplayerProgress': getPlayerProgress,
  '/getWithdrawAmountLimit': getWithdrawAmountLimit, [PHP + 'Withdraw/addWithdrawAmount']: addWithdrawAmount,
  '/getTournaments': getTournaments, '/updateGameTable': updateGameTable, '/getSupport': getSupport,
  '/addSupport': addSupport, [PHP + 'Kyc/getKyc']: getKyc, [PHP + 'Kyc/addKyc']: addKyc,
  '/getTransactions': getTransactions, '/getGameHistory': getGameHistory, '/logout': logout, '/getSettings': getSettings,
  [PHP + 'Withdraw/cancelWithdrawAmount']: cancelWithdrawAmount, '/getActiveOffer': getActiveOffer,
  '/getOtpForLogin': getOtpForLogin, '/test/credit': testCredit, '/test/user': testUser, '/test/settings': testSettings,
  '/test/history': testHistory, '/test/table': testTable,
};

// ---- pages and images on port 80
function png(w, h, [r, g, b]) {
  const chunk = (type, data) => {
    const len = Buffer.alloc(4), crc = Buffer.alloc(4), td = Buffer.concat([Buffer.from(type), data]);
    len.writeUInt32BE(data.length); crc.writeUInt32BE(zlib.crc32(td));
    return Buffer.concat([len, td, crc]);
  };
  const ihdr = Buffer.alloc(13);
  ihdr.writeUInt32BE(w, 0); ihdr.writeUInt32BE(h, 4); ihdr.set([8, 2, 0, 0, 0], 8);
  const row = Buffer.concat([Buffer.from([0]), Buffer.alloc(w * 3).map((_, i) => [r, g, b][i % 3])]);
  return Buffer.concat([Buffer.from([137, 80, 78, 71, 13, 10, 26, 10]), chunk('IHDR', ihdr),
    chunk('IDAT', zlib.deflateSync(Buffer.concat(Array(h).fill(row)))), chunk('IEND', Buffer.alloc(0))]);
}
for (const o of offers) images.set(o.image, png(64, 32, o.rgb));

function addCashPage(p) {
  const [orderId = '', userId = '', amount = '', mobile = ''] = p.slice(ADD_CASH.length).split('/').map(decodeURIComponent);
  const esc = (s) => String(s).replace(/[<>&"]/g, (c) => `&#${c.charCodeAt(0)};`);
  return `<!DOCTYPE html><html><head><title>Add Cash</title></head><body><h1>Add Cash</h1>
<p>Order ${esc(orderId)} for user ${esc(userId)} (${esc(mobile)}): &#8377; ${esc(amount)}</p>
<p>Payments are not available here. Nothing has been charged and your balance is unchanged.</p></body></html>`;
}

// ---- request handling: JSON, urlencoded and multipart bodies on every route
function multipart(buf, boundary) {
  const fields = {}, files = {}, sep = Buffer.from('--' + boundary);
  for (let i = buf.indexOf(sep), next; i >= 0; i = next) {
    next = buf.indexOf(sep, i + sep.length);
    if (next < 0) break;
    const part = buf.subarray(i + sep.length, next - 2), h = part.indexOf('\r\n\r\n');
    if (h < 0) continue;
    const head = part.subarray(0, h).toString(), body = part.subarray(h + 4);
    const name = /;\s*name="?([^";\r\n]+)"?/i.exec(head)?.[1];
    if (name && /filename/i.test(head)) files[name] = body; else if (name) fields[name] = body.toString();
  }
  return { fields, files };
}
function parseBody(type, buf) {
  const boundary = /multipart\/form-data.*boundary="?([^";]+)"?/i.exec(type)?.[1];
  if (boundary) { const m = multipart(buf, boundary); return { b: m.fields, files: m.files }; }
  // JSON, also when labelled or encoded as a form (as a posted string may be); otherwise form fields
  const s = buf.toString('utf8').trim(), json = (t) => { try { return JSON.parse(t); } catch { return undefined; } };
  let b = s ? json(s) : {};
  if (b === undefined) try { b = json(decodeURIComponent(s.replace(/\+/g, ' '))); } catch { b = undefined; }
  return { b: b ?? Object.fromEntries(new URLSearchParams(s)), files: {} };
}

function handle(req, res) {
  const chunks = [];
  const send = (code, type, body) => { res.writeHead(code, { 'Content-Type': type }); res.end(body); };
  req.on('data', (c) => chunks.push(c));
  req.on('end', () => {
    let p = req.url, reply;
    try {
      p = decodeURI(req.url.split('?')[0]);
      if (p.startsWith(OFFERS) || p.startsWith(PROFILES)) {
        const img = images.get(p.slice(p.lastIndexOf('/') + 1));
        return img ? send(200, 'image/png', img) : send(404, 'text/plain', 'not found');
      }
      if (p.startsWith(ADD_CASH)) return send(200, 'text/html; charset=utf-8', addCashPage(p));
      const route = routes[p];
      if (!route) return send(404, 'application/json', JSON.stringify(fail('Not found: ' + p)));
      const { b, files } = parseBody(req.headers['content-type'] || '', Buffer.concat(chunks));
      const host = (req.headers.host || '127.0.0.1').replace(/:\d+$/, '');
      reply = route(b && typeof b === 'object' ? b : {}, { host, files });
    } catch (e) {
      console.error(`[rest] ${p}:`, e);
      return send(500, 'application/json', JSON.stringify(fail('Server error')));
    }
    console.log(`[rest] ${p} -> ${JSON.stringify(reply).slice(0, 160)}`);
    send(200, 'application/json', JSON.stringify(reply));
  });
}

module.exports = { handle, settings };
