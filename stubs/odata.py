#!/usr/bin/env python3
"""Stand-in for the OData server, another program: takes the POST of SyreToOdataCaller.WriteError at
/odata/ServiceLauncherError/SyreTo.Actions.WriteError on 127.0.0.1 and records each error
(WorkStation, Message, Ex) on standard output and in a file.
Usage: odata.py PORT RECORD_FILE"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path != '/odata/ServiceLauncherError/SyreTo.Actions.WriteError':
            self.send_error(404)
            return
        error = json.loads(self.rfile.read(int(self.headers['Content-Length'])))
        record = 'OData error from {}: {}\n{}\n'.format(error['WorkStation'], error['Message'], error['Ex'] or '')
        print(record, flush=True)
        with open(sys.argv[2], 'a', encoding='utf-8') as f:
            f.write(record)
        self.send_response(204)
        self.end_headers()


HTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
