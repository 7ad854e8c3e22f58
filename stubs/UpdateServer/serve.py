#!/usr/bin/env python3
"""Stand-in for the update server update.NC91.updates.example: serves the files under ROOT on
127.0.0.1. It takes proxy-form requests ("GET http://host/path"), so http_proxy=http://127.0.0.1:PORT
points the updater's fixed address here. Usage: serve.py ROOT [PORT]; it prints the port it took."""
import functools
import http.server
import sys
import urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        return super().translate_path(urllib.parse.urlsplit(path).path)


server = http.server.ThreadingHTTPServer(
    ("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 0),
    functools.partial(Handler, directory=sys.argv[1]))
print("serving on port", server.server_address[1], flush=True)
server.serve_forever()
