// Local SMTP server to try SMTPTool against, on the npm package smtp-server: 127.0.0.1:2525,
// AUTH LOGIN without TLS, any login accepted, each received message printed on standard output.
const { SMTPServer } = require("smtp-server");
new SMTPServer({
  authMethods: ["LOGIN"],
  allowInsecureAuth: true,
  disabledCommands: ["STARTTLS"],
  onAuth: (auth, session, done) => done(null, { user: auth.username }),
  onData: (stream, session, done) => { stream.pipe(process.stdout, { end: false }); stream.on("end", done); }
}).listen(2525, "127.0.0.1");
