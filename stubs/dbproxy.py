#!/usr/bin/env python3
"""Stands in for the SQL dialects of SQL Server (T-SQL) and Informix in front of PostgreSQL.

Sits between the clients (Npgsql for Sql, odbc-postgresql for Odbc) and PostgreSQL, and rewrites,
in the query text of the wire protocol's Query ('Q') and Parse ('P') messages, only what
PostgreSQL can't parse:
  SELECT first n ... / SELECT TOP n ...          -> SELECT ... LIMIT n
  CONVERT(varchar(10), GETDATE(), 120)           -> CURRENT_DATE (today's date)
  cast( convert(char(10),X,111) as datetime)     -> date_trunc('day', X) (X's date)
  @@IDENTITY                                     -> last_identity() (lastval(), NULL before any; dialect.sql)
  ... UNION ... ORDER BY a.X, b.Y                -> ... ORDER BY X, Y (a union sorts by its own columns)
Everything else passes through untouched. Answers 'N' to SSLRequest and GSSENCRequest.
Usage: dbproxy.py LISTEN_PORT POSTGRES_PORT
"""
import re
import socket
import struct
import sys
import threading

TOP = re.compile(r"\bSELECT\s+(?:first|top)\s+(\d+)\s", re.I)
TODAY = re.compile(r"CONVERT\s*\(\s*varchar\s*\(\s*10\s*\)\s*,\s*GETDATE\s*\(\s*\)\s*,\s*120\s*\)", re.I)
DATEOF = re.compile(r"cast\s*\(\s*convert\s*\(\s*char\s*\(\s*10\s*\)\s*,", re.I)
DATEOF_END = re.compile(r"\s*111\s*\)\s*as\s+datetime\s*\)", re.I)
IDENTITY = re.compile(r"@@IDENTITY\b", re.I)
UNION_ORDER = re.compile(r"(\bUNION\b.*\bORDER\s+BY\b)([^()']*)$", re.I | re.S)


def scan(sql, i, stops):
    """Index of the first character of stops at paren depth 0 from i (outside quotes), or where
    a closing paren leaves the expression, or the end of the text."""
    depth = 0
    while i < len(sql):
        c = sql[i]
        if c in "'\"":
            i = sql.find(c, i + 1)
            if i < 0:
                return len(sql)
        elif c == "(":
            depth += 1
        elif c == ")":
            if depth == 0:
                return i
            depth -= 1
        elif depth == 0 and c in stops:
            return i
        i += 1
    return len(sql)


def rewrite(sql):
    sql = TODAY.sub("CURRENT_DATE", sql)
    sql = IDENTITY.sub("last_identity()", sql)
    sql = UNION_ORDER.sub(lambda u: u.group(1) + re.sub(r"\b\w+\.(?=\w)", "", u.group(2)), sql)
    m = DATEOF.search(sql)
    while m:
        end = scan(sql, m.end(), ",")
        tail = DATEOF_END.match(sql, end + 1)
        if end >= len(sql) or not tail:
            break
        sql = sql[:m.start()] + "date_trunc('day', " + sql[m.end():end].strip() + ")" + sql[tail.end():]
        m = DATEOF.search(sql, m.start() + 1)
    m = TOP.search(sql)
    while m:
        end = scan(sql, m.end(), ";")
        sql = sql[:m.start()] + "SELECT " + sql[m.end():end].rstrip() + " LIMIT " + m.group(1) + sql[end:]
        m = TOP.search(sql, m.start() + 1)
    return sql


def recv_exact(sock, n):
    data = b""
    while len(data) < n:
        chunk = sock.recv(n - len(data))
        if not chunk:
            raise EOFError
        data += chunk
    return data


def pump(src, dst):
    """Server to client: passed through as it comes."""
    try:
        while True:
            data = src.recv(65536)
            if not data:
                break
            dst.sendall(data)
    except OSError:
        pass
    finally:
        for s in (src, dst):
            try:
                s.shutdown(socket.SHUT_RDWR)
            except OSError:
                pass


def serve(client, pg_port):
    server = None
    try:
        # Startup: SSLRequest / GSSENCRequest get 'N'; the startup or cancel packet goes on as it is.
        while True:
            head = recv_exact(client, 8)
            length, code = struct.unpack("!ii", head)
            body = recv_exact(client, length - 8)
            if code in (80877103, 80877104):
                client.sendall(b"N")
                continue
            break
        server = socket.create_connection(("127.0.0.1", pg_port))
        server.sendall(head + body)
        threading.Thread(target=pump, args=(server, client), daemon=True).start()
        while True:
            kind = recv_exact(client, 1)
            length = struct.unpack("!i", recv_exact(client, 4))[0]
            body = recv_exact(client, length - 4)
            if kind == b"Q":
                text = body[:-1].decode("utf-8")
                body = rewrite(text).encode("utf-8") + b"\0"
            elif kind == b"P":
                name_end = body.index(b"\0") + 1
                text_end = body.index(b"\0", name_end)
                text = body[name_end:text_end].decode("utf-8")
                body = body[:name_end] + rewrite(text).encode("utf-8") + body[text_end:]
            server.sendall(kind + struct.pack("!i", len(body) + 4) + body)
    except (EOFError, OSError):
        pass
    finally:
        for s in (client, server):
            if s is not None:
                try:
                    s.shutdown(socket.SHUT_RDWR)
                except OSError:
                    pass
                s.close()


def main():
    listen_port, pg_port = int(sys.argv[1]), int(sys.argv[2])
    listener = socket.socket()
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(("127.0.0.1", listen_port))
    listener.listen(64)
    while True:
        client, _ = listener.accept()
        threading.Thread(target=serve, args=(client, pg_port), daemon=True).start()


if __name__ == "__main__":
    main()
