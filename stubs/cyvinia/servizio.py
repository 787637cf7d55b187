#!/usr/bin/env python3
"""Stand-in for the Cyvinia regional REST service (GELrest) that MilleFlow's CyviniaClient calls.

It answers getFromDatePresc, getPrestByCF, getPrestByTS_CF, setPrestazioni and delPrest in the
client's protocol (GET, the call's parameters as "KEY":"VALUE" pairs in the query) from its own
store: the accounts, service catalogue and authorisations in autorizzazioni.json, plus the services
it has been sent while running.

    python3 stubs/cyvinia/servizio.py [port]      (default 8765, on 127.0.0.1)
"""
import json
import os
import re
import sys
import threading
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote_plus

DATI = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "autorizzazioni.json")))
REGISTRATE = list(DATI.get("registrate", []))
LOCK = threading.Lock()


def data(testo):
    return datetime.strptime(testo, "%d/%m/%Y")


def esito(retval=None, errore=None):
    if errore:
        return {"bEsito": "KO", "retval": None, "error": json.dumps({"COD": errore[0], "DES": errore[1]})}
    return {"bEsito": "OK", "retval": json.dumps(retval), "error": None}


def autorizzazione(cf, prestazione, giorno):
    for a in DATI["autorizzazioni"]:
        if a["CF"] == cf and a["ID_PRESTAZIONE"] == prestazione and data(a["D_INIZIO"]) <= giorno <= data(a["D_FINE"]):
            return a
    return None


def risposta(fnc, p):
    if DATI["utenti"].get(p.get("/pls_username")) != p.get("/pls_pwd"):
        return esito(errore=("U_AUTH", "Credenziali non valide"))
    cf = p.get("PZ_PZ_ASS2", "")
    catalogo = DATI["catalogo"]
    with LOCK:
        if fnc == "getFromDatePresc":
            dal, al = data(p["DATA_REGISTRAZIONE_INIZIO"]), data(p["DATA_REGISTRAZIONE_FINE"])
            trovate = [a for a in DATI["autorizzazioni"] if a["CF"] == cf and data(a["D_INIZIO"]) <= al and data(a["D_FINE"]) >= dal]
            return esito([dict(a, COD=catalogo[a["ID_PRESTAZIONE"]]["COD"], DESCRIZIONE=catalogo[a["ID_PRESTAZIONE"]]["DESCRIZIONE"],
                               TIPO_PREST=catalogo[a["ID_PRESTAZIONE"]]["TIPO_PREST"], TIPO_MED=catalogo[a["ID_PRESTAZIONE"]]["TIPO_MED"])
                          for a in trovate])
        mie = [r for r in REGISTRATE if r["CF"] == cf]
        if fnc == "getPrestByTS_CF":
            return esito([{"D_VISITA": r["D_VISITA"], "ID_PRESTAZIONE": r["ID_PRESTAZIONE"],
                           "COD": catalogo[r["ID_PRESTAZIONE"]]["COD"], "DES": catalogo[r["ID_PRESTAZIONE"]]["DESCRIZIONE"]} for r in mie])
        if fnc == "getPrestByCF":
            return esito([{"ID": r["ID"], "TIPO_PREST": catalogo[r["ID_PRESTAZIONE"]]["TIPO_PREST"], "C_COD_SPI": catalogo[r["ID_PRESTAZIONE"]]["COD"],
                           "C_COD_SPI_ALT": None, "C_COD_SPI_PRIMA_VISITA": None, "DESCRIZIONE": catalogo[r["ID_PRESTAZIONE"]]["DESCRIZIONE"],
                           "TIPO_MED": catalogo[r["ID_PRESTAZIONE"]]["TIPO_MED"]} for r in mie])
        prestazione, giorno = p.get("PROG_PRESTAZIONE", ""), p.get("DATA_CONF_PER", "")
        stessa = [r for r in mie if r["ID_PRESTAZIONE"] == prestazione and r["D_VISITA"] == giorno]
        if fnc == "setPrestazioni":
            if prestazione not in catalogo:
                return esito(errore=("E01", "Prestazione sconosciuta"))
            if autorizzazione(cf, prestazione, data(giorno)) is None:
                return esito(errore=("E02", "Prestazione non autorizzata"))
            if stessa:
                return esito(errore=("E03", "Prestazione gia' registrata"))
            REGISTRATE.append({"ID": str(len(REGISTRATE) + 1), "CF": cf, "ID_PRESTAZIONE": prestazione, "D_VISITA": giorno})
            return esito({"STATO": "OK", "DESCRIZIONE": "Prestazione registrata"})
        if fnc == "delPrest":
            if not stessa:
                return esito(errore=("E04", "Prestazione non trovata"))
            REGISTRATE.remove(stessa[0])
            return esito({"STATO": "OK", "DESCRIZIONE": "Prestazione cancellata"})
    return esito(errore=("E00", "Funzione sconosciuta: " + fnc))


class Gestore(BaseHTTPRequestHandler):
    def do_GET(self):
        query = unquote_plus(self.path.partition("?")[2])
        fnc = re.search(r"(?:^|&)fnc=([^&]*)", query)
        corpo = json.dumps(risposta(fnc.group(1) if fnc else "", dict(re.findall(r'"([^"]*)":"([^"]*)"', query)))).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(corpo)))
        self.end_headers()
        self.wfile.write(corpo)

    def log_message(self, formato, *args):
        sys.stderr.write("cyvinia: " + (formato % args) + "\n")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Gestore).serve_forever()
