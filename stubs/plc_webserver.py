#!/usr/bin/env python3
"""Stand-in for the web server of the S7-1500 PLC, which serves the page that SWV_Converter writes.

Usage: plc_webserver.py WEBSITE_FOLDER PORT [NAME=VALUE ...]

It serves WEBSITE_FOLDER on 127.0.0.1:PORT. In each file it serves, every :=<variable>: is replaced
by that variable's value. A POSTed form field sets the variable of its name when the posted file
declares it with <!-- AWP_In_Variable Name='<variable>' -->. Variables start at 0, or at the
NAME=VALUE pairs given; a variable whose name ends in .RunTime counts the seconds since the start.
"""
import http.server
import os
import re
import sys
import threading
import time
import urllib.parse

PLACEHOLDER = re.compile(r':=([^:\r\n]+):')
DECLARATION = re.compile(r"<!-- AWP_In_Variable Name='([^']*)' -->")
START = time.monotonic()
variables = dict(pair.split('=', 1) for pair in sys.argv[3:])
lock = threading.Lock()


def value(name):
    if name.endswith('.RunTime'):
        return '%.1f' % (time.monotonic() - START)
    with lock:
        return variables.get(name, '0')


class PlcHandler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        path = self.translate_path(self.path)
        if not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, 'rb') as file:
            data = file.read()
        try:
            data = PLACEHOLDER.sub(lambda match: value(match.group(1)), data.decode('utf-8')).encode('utf-8')
        except UnicodeDecodeError:
            pass
        self.send_response(200)
        self.send_header('Content-Type', self.guess_type(path))
        self.send_header('Content-Length', str(len(data)))
        self.send_header('Cache-Control', 'no-cache')
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        path = self.translate_path(self.path)
        if os.path.isfile(path):
            with open(path, encoding='utf-8', errors='replace') as file:
                declared = set(DECLARATION.findall(file.read()))
            body = self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8')
            for name, new_value in urllib.parse.parse_qsl(body, keep_blank_values=True):
                if name in declared:
                    with lock:
                        variables[name] = new_value
        self.do_GET()


if __name__ == '__main__':
    folder, port = sys.argv[1], int(sys.argv[2])
    handler = lambda *args: PlcHandler(*args, directory=folder)
    print('PLC web server stand-in: http://127.0.0.1:%d/home.html' % port)
    http.server.ThreadingHTTPServer(('127.0.0.1', port), handler).serve_forever()
