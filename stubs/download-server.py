#!/usr/bin/env python3
# Stand-in for DravaRio's download server, which can't be reached here.
# It serves the files under FOLDER on 127.0.0.1:PORT. A plain path and the absolute URL that a
# proxy receives are answered alike: GET http://downloads.example/samples/x.zip gives
# FOLDER/samples/x.zip. A file it doesn't hold is a 404.
# Usage: download-server.py FOLDER PORT
import functools
import sys
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit


class Handler(SimpleHTTPRequestHandler):
    def translate_path(self, path):
        return super().translate_path(urlsplit(path).path)


if __name__ == "__main__":
    folder, port = sys.argv[1], int(sys.argv[2])
    ThreadingHTTPServer(("127.0.0.1", port), functools.partial(Handler, directory=folder)).serve_forever()
