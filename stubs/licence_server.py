#!/usr/bin/env python3
# Stand-in for the program's licence web service (XenXURL.Xen, SOAP document/literal, namespace
# http://selnoro.com/webservices/). It always refuses: every F1-F4 call gets a Result with
# result 1, days 0 and an error_string saying so; F5 gets an empty F5Response. It listens on
# 127.0.0.1 and is reached through http_proxy, so requests may carry an absolute URL.
# Usage: licence_server.py [port]   (default 8731)
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

NS = "http://selnoro.com/webservices/"
REFUSAL = "The licence is refused."
ENVELOPE = ('<?xml version="1.0" encoding="utf-8"?>'
	'<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body>%s</soap:Body></soap:Envelope>')


class Handler(BaseHTTPRequestHandler):
	def do_POST(self):
		body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
		action = (self.headers.get("SOAPAction") or "").strip('"')
		m = re.search(r"<(?:\w+:)?Body[^>]*>\s*<(?:\w+:)?(\w+)", body)
		op = m.group(1) if m else action.rsplit("/", 1)[-1]
		if op == "F5":
			inner = '<F5Response xmlns="%s" />' % NS
		elif op in ("F1", "F2", "F3", "F4"):
			inner = ('<%sResponse xmlns="%s"><%sResult><result>1</result>'
				'<error_string>%s</error_string><days>0</days></%sResult></%sResponse>') % (op, NS, op, REFUSAL, op, op)
		else:
			inner = ('<soap:Fault><faultcode>soap:Client</faultcode>'
				'<faultstring>Unknown operation %s</faultstring></soap:Fault>') % op
		self.reply(500 if inner.startswith("<soap:Fault") else 200, ENVELOPE % inner)

	def reply(self, status, text):
		data = text.encode("utf-8")
		self.send_response(status)
		self.send_header("Content-Type", "text/xml; charset=utf-8")
		self.send_header("Content-Length", str(len(data)))
		self.end_headers()
		self.wfile.write(data)

	def log_message(self, fmt, *args):
		sys.stderr.write("licence_server: %s\n" % (fmt % args))


if __name__ == "__main__":
	port = int(sys.argv[1]) if len(sys.argv) > 1 else 8731
	ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
