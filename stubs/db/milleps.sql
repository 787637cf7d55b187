-- Stand-in for the host program's database (milleps): only the tables and columns that MilleFlow,
-- DAOBASE and the stand-ins in stubs/ read or write, with sample data. Dates are relative to today:
-- most of them fall in the previous month, the period every screen opens on.

DROP TABLE IF EXISTS pratica, utenti, pazienti, ppip, user_opzioni, opzioni,
    impegnative, righe_impegnativa, terapie, problemi CASCADE;

-- The practice: its region code picks the module (CAM, PIE, TOS).
CREATE TABLE pratica (codice_regione text NOT NULL);

-- The practice's users (doctors).
CREATE TABLE utenti (
    id text PRIMARY KEY,
    id_esa text,
    username text UNIQUE NOT NULL,
    password text NOT NULL,
    cognome text, nome text, codice_fiscale text,
    codice_regione text, codice_asl text, codice_distretto text, codice_regionale text,
    contratto text NOT NULL
);

CREATE TABLE pazienti (
    id text PRIMARY KEY,
    id_medico text REFERENCES utenti(id),
    cognome text, nome text, data_nascita date, codice_fiscale text, sesso text,
    comune_nascita text, istat_nascita text, catastale_nascita text,
    dom_via text, dom_numero text, dom_istat text, dom_catastale text,
    res_via text, res_numero text, res_istat text, res_catastale text,
    ssn boolean NOT NULL, livello_privacy int, id_asl text
);

-- Services and visits (PPIP, home-care visits). tipo is the source/kind asked for by the screens
-- (0 PPI or "Da Millewin", 1 PIP or "Da Empatia", 3 from USL/pharmacy or manual, 4 PPIP or digital);
-- adi marks home-care services; attivo goes false once a service is deactivated.
CREATE TABLE ppip (
    id_prestazione text PRIMARY KEY,
    id_paziente text REFERENCES pazienti(id),
    id_medico text REFERENCES utenti(id),
    codice text, nome_prestazione text, descrizione text,
    data_effettuazione date NOT NULL,
    tipo int NOT NULL, adi boolean NOT NULL DEFAULT false,
    provenienza text, tipologia text NOT NULL DEFAULT 'accesso',
    stato text, attivo boolean NOT NULL DEFAULT true, nota text,
    modo_erogazione text, quantita int, ricetta text, ssn boolean
);

CREATE TABLE user_opzioni (
    id_medico text, opzione text, valore text,
    PRIMARY KEY (id_medico, opzione)
);

-- The host's own options (proxy settings and the like).
CREATE TABLE opzioni (tipo text, nome text, valore text, PRIMARY KEY (tipo, nome));

CREATE TABLE impegnative (
    id serial PRIMARY KEY,
    id_medico text REFERENCES utenti(id),
    id_paziente text REFERENCES pazienti(id),
    data date NOT NULL, tipo text NOT NULL
);
CREATE TABLE righe_impegnativa (id_impegnativa int REFERENCES impegnative(id), id_prescrizione text, numero_confezioni numeric);
CREATE TABLE terapie (
    id_prescrizione text, id_paziente text, fascia text, codice_minsan text,
    id_problema text, quantita int, codice_mw_indotto text,
    PRIMARY KEY (id_prescrizione, id_paziente)
);
CREATE TABLE problemi (id_problema text, id_paziente text, icd9 text, PRIMARY KEY (id_problema, id_paziente));

INSERT INTO pratica VALUES ('CAM');

INSERT INTO utenti VALUES
 ('MED_CAM_1', '4D45445F43414D5F31', 'rossi',   'rossi1',   'Rossi',   'Mario',   'RSSMRA60A01F839X', '150', '201', '01', '12345',  'MedicinaGenerale'),
 ('MED_CAM_2', '4D45445F43414D5F32', 'verdi',   'verdi1',   'Verdi',   'Anna',    'VRDNNA65B41F839Y', '150', '202', '02', '23456',  'Pediatria'),
 ('MED_CAM_3', '4D45445F43414D5F33', 'bianchi', 'bianchi1', 'Bianchi', 'Luca',    'BNCLCU70C01F839Z', '150', '203', NULL, '34567',  'MedicinaGenerale'),
 ('MED_PIE_1', '4D45445F5049455F31', 'ferrero', 'ferrero1', 'Ferrero', 'Paolo',   'FRRPLA62D01L219K', '010', 'A601', '03', '99901', 'MedicinaGenerale'),
 ('MED_PIE_2', '4D45445F5049455F32', 'gallo',   'gallo1',   'Gallo',   'Elena',   'GLLLNE68E41L219W', '010', 'A603', '04', '99902', 'Privato'),
 ('MED_PIE_3', '4D45445F5049455F33', 'costa',   'costa1',   'Costa',   'Marco',   'CSTMRC71H01L219J', '010', NULL,   '05', '99903', 'MedicinaGenerale'),
 ('MED_TOS_1', '4D45445F544F535F31', 'neri',    'neri1',    'Neri',    'Giulia',  'NRIGLI66L41D612P', '090', '201', '06', '123456', 'MedicinaGenerale'),
 ('MED_TOS_2', '4D45445F544F535F32', 'conti',   'conti1',   'Conti',   'Andrea',  'CNTNDR64M01D612Q', '090', '202', '07', '234567', 'PDF'),
 ('MED_TOS_3', '4D45445F544F535F33', 'ricci',   'ricci1',   'Ricci',   'Sara',    'RCCSRA73P41D612R', '090', NULL,  '08', '345678', 'MedicinaGenerale');

INSERT INTO pazienti VALUES
 ('PAZ_C1', 'MED_CAM_1', 'Esposito', 'Ciro',     '1940-03-12', 'SPSCRI40C12F839A', 'M', 'Napoli',   '063049', 'F839', 'Via Toledo', '10', '063060', 'G964', 'Via Toledo', '10', '063049', 'F839', true,  0, 'ASL00010001'),
 ('PAZ_C2', 'MED_CAM_1', 'Amato',    'Rosa',     '1952-07-02', 'MTARSO52L42F839B', 'F', 'Napoli',   '063049', 'F839', NULL,        NULL, NULL,     NULL,   'Via Roma',   '3',  '063064', 'G309', true,  0, 'ASL00010002'),
 ('PAZ_C3', 'MED_CAM_1', 'Russo',    'Gennaro',  '1961-11-20', 'RSSGNR61S20F839C', 'M', 'Salerno',  '065116', 'H703', 'Via Duomo', '5',  '065116', 'H703', 'Via Duomo',  '5',  '065116', 'H703', false, 0, NULL),
 ('PAZ_C4', 'MED_CAM_2', 'Greco',    'Luca',     '2015-05-05', 'GRCLCU15E05F839D', 'M', 'Napoli',   '063049', 'F839', 'Via Chiaia', '8',  '063049', 'F839', 'Via Chiaia', '8',  '063049', 'F839', true,  0, 'ASL00020001'),
 ('MED_PIE_1', 'MED_PIE_1', 'Ferrero', 'Paolo',  '1962-04-01', 'FRRPLA62D01L219K', 'M', 'Torino',   '001272', 'L219', 'Via Po',    '1',  '001272', 'L219', 'Via Po',     '1',  '001272', 'L219', true,  0, NULL),
 ('PAZ_P1', 'MED_PIE_1', 'Bruno',    'Franco',   '1945-01-15', 'BRNFNC45A15L219E', 'M', 'Torino',   '001272', 'L219', 'Via Garibaldi', '2', '001272', 'L219', 'Via Garibaldi', '2', '001272', 'L219', true, 0, NULL),
 ('PAZ_P2', 'MED_PIE_1', 'Bruni',    'Maria',    '1950-09-30', 'BRNMRA50P70L219F', 'F', 'Asti',     '005005', 'A479', 'Via Asti',  '7',  '001272', 'L219', 'Via Asti',   '7',  '001272', 'L219', true,  0, NULL),
 ('PAZ_P3', 'MED_PIE_1', 'Colombo',  'Pietro',   '1958-02-11', 'CLMPTR58B11L219G', 'M', 'Torino',   '001272', 'L219', NULL,        NULL, NULL,     NULL,   NULL,         NULL, NULL,     NULL,   false, 0, NULL),
 ('PAZ_T1', 'MED_TOS_1', 'Martini',  'Giorgio',  '1938-06-18', 'MRTGRG38H18D612H', 'M', 'Firenze',  '048017', 'D612', 'Via Tornabuoni', '4', '048017', 'D612', 'Via Tornabuoni', '4', '048017', 'D612', true, 0, 'ASL0000000000000000012345'),
 ('PAZ_T2', 'MED_TOS_1', 'Lombardi',  'Carla',   '1947-12-24', 'LMBCRL47T64D612I', 'F', 'Prato',    '100005', 'G999', 'Via Pisana', '9',  '048017', 'D612', 'Via Pisana', '9',  '048017', 'D612', true,  0, 'ASL9876'),
 ('PAZ_T3', 'MED_TOS_1', 'Moretti',  'Ugo',      '1955-03-03', 'MRTGUO55C03D612L', 'M', 'Firenze',  '048017', 'D612', NULL,        NULL, NULL,     NULL,   'Via Senese', '1',  '048017', 'D612', false, 0, 'ASL5555'),
 ('PAZ_T4', 'MED_TOS_2', 'Fontana',  'Lia',      '2018-10-10', 'FNTLIA18R50D612M', 'F', 'Firenze',  '048017', 'D612', 'Via Bolognese', '2', '048017', 'D612', 'Via Bolognese', '2', '048017', 'D612', true, 0, 'ASL4444');

-- pm: the first day of the previous month.
INSERT INTO ppip (id_prestazione, id_paziente, id_medico, codice, nome_prestazione, descrizione, data_effettuazione,
                  tipo, adi, provenienza, tipologia, stato, modo_erogazione, quantita, ricetta, ssn)
SELECT v.id, v.paz, v.med, v.codice, v.nome, v.descr, pm + v.giorno, v.tipo, v.adi, v.prov, v.tipologia, v.stato,
       'Ambulatoriale', 1, 'RIC-' || v.id, true
FROM (SELECT (date_trunc('month', current_date) - interval '1 month')::date AS pm) d,
 (VALUES
  -- CAM: home-care visits (Parametri PPIP) and PPIP (Stampa PPIP)
  ('V_C1', 'PAZ_C1', 'MED_CAM_1', NULL, 'Apertura ADP', NULL, 2, 0, true, 'DA53', 'apertura_Cco', NULL),
  ('V_C2', 'PAZ_C1', 'MED_CAM_1', NULL, 'Accesso ADP', NULL, 9, 0, true, 'DA53', 'accesso', NULL),
  ('V_C3', 'PAZ_C2', 'MED_CAM_1', NULL, 'Apertura ADI', NULL, 4, 0, true, 'TERACM', 'apertura_Cco', NULL),
  ('V_C4', 'PAZ_C3', 'MED_CAM_1', NULL, 'Apertura ADP', NULL, 5, 0, true, 'DA53', 'apertura_Cco', NULL),
  ('V_C5', 'PAZ_C2', 'MED_CAM_1', NULL, 'Apertura ADP', NULL, 6, 3, true, 'DA53', 'apertura_Cco', NULL),
  ('V_C6', 'PAZ_C1', 'MED_CAM_1', NULL, 'Accesso ADP', NULL, 7, 0, true, 'ALTRO', 'apertura_Cco', NULL),
  ('V_C7', 'PAZ_C1', 'MED_CAM_1', NULL, 'Apertura ADP', NULL, 40, 0, true, 'DA53', 'apertura_Cco', NULL),
  ('P_C1', 'PAZ_C1', 'MED_CAM_1', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 3, 4, false, NULL, 'accesso', 'Eseguito'),
  ('P_C2', 'PAZ_C2', 'MED_CAM_1', 'clSrCon_00190_0007', 'Tampone faringeo', 'Tampone faringeo', 11, 4, false, NULL, 'accesso', 'Eseguito'),
  ('P_C3', 'PAZ_C2', 'MED_CAM_1', 'clSrCon_00846_0002', 'Sutura in ADI', 'Sutura ferita in ADI', 12, 4, true, NULL, 'accesso', 'Eseguito'),
  ('P_C4', 'PAZ_C3', 'MED_CAM_1', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 13, 4, false, NULL, 'accesso', 'Eseguito'),
  ('P_C5', 'PAZ_C4', 'MED_CAM_2', 'clSrCon_00190_0005', 'Test mononucleosi', 'Test rapido mononucleosi', 14, 4, false, NULL, 'accesso', 'Eseguito'),
  -- PIE: PPIP to send to the regional service (Visualizza dati)
  ('P_P1', 'PAZ_P1', 'MED_PIE_1', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 3, 4, false, NULL, 'accesso', NULL),
  ('P_P2', 'PAZ_P2', 'MED_PIE_1', 'clSrCon_00190_0007', 'Tampone faringeo', 'Tampone faringeo', 8, 4, false, NULL, 'accesso', NULL),
  ('P_P3', 'PAZ_P1', 'MED_PIE_1', 'clSrCon_00184_0002', 'Aerosol', 'Ciclo aerosol', 10, 4, false, NULL, 'accesso', NULL),
  ('P_P4', 'PAZ_P2', 'MED_PIE_1', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 15, 4, false, NULL, 'accesso', 'Elaborazione Corretta'),
  ('P_P5', 'PAZ_P1', 'MED_PIE_1', 'clSrCon_00190_0007', 'Tampone faringeo', 'Tampone faringeo', 16, 4, false, NULL, 'accesso', 'Errore bloccante: prestazione non autorizzata'),
  ('P_P6', 'PAZ_P2', 'MED_PIE_1', 'clSrCon_00861_0001', 'Cateterismo', 'Cateterismo donna', 17, 4, false, NULL, 'accesso', NULL),
  -- TOS: PPIP of each type (Report PPIP)
  ('P_T1', 'PAZ_T1', 'MED_TOS_1', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 2, 0, false, NULL, 'accesso', NULL),
  ('P_T2', 'PAZ_T2', 'MED_TOS_1', 'clSrCon_00190_0007', 'Tampone faringeo', 'Tampone faringeo', 5, 0, true, NULL, 'accesso', NULL),
  ('P_T3', 'PAZ_T1', 'MED_TOS_1', 'clSrCon_00861_0001', 'Cateterismo', 'Cateterismo donna', 6, 0, false, NULL, 'accesso', NULL),
  ('P_T4', 'PAZ_T3', 'MED_TOS_1', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 7, 0, false, NULL, 'accesso', NULL),
  ('P_T5', 'PAZ_T2', 'MED_TOS_1', 'clSrCon_00745_0201', 'Vaccinazione', 'Vaccinazione non obbligatoria', 8, 1, false, NULL, 'accesso', NULL),
  ('P_T6', 'PAZ_T1', 'MED_TOS_1', 'clSrCon_00184_0002', 'Aerosol', 'Ciclo aerosol', 9, 3, false, NULL, 'accesso', NULL),
  ('P_T7', 'PAZ_T2', 'MED_TOS_1', 'clSrCon_00695_0007', 'Medicazione', 'Successive medicazioni', 10, 4, false, NULL, 'accesso', NULL),
  ('P_T8', 'PAZ_T1', 'MED_TOS_1', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 40, 0, false, NULL, 'accesso', NULL),
  ('P_T9', 'PAZ_T4', 'MED_TOS_2', 'clSrCon_00695_0006', 'Prima medicazione', 'Prima medicazione', 3, 0, false, NULL, 'accesso', NULL)
 ) AS v(id, paz, med, codice, nome, descr, giorno, tipo, adi, prov, tipologia, stato);

INSERT INTO opzioni VALUES ('ProxyWeb', 'IndirizzoProxy', ''), ('ProxyWeb', 'username', ''), ('ProxyWeb', 'password', '');

-- CAM: SSR prescription forms with their drugs and problems (Stampa Estrazione).
INSERT INTO impegnative (id_medico, id_paziente, data, tipo)
SELECT v.med, v.paz, (date_trunc('month', current_date) - interval '1 month')::date + v.giorno, v.tipo
FROM (VALUES ('MED_CAM_1', 'PAZ_C1', 3, 'SSR'), ('MED_CAM_1', 'PAZ_C2', 5, 'SSR'),
             ('MED_CAM_1', 'PAZ_C1', 8, 'Privata'), ('MED_CAM_1', 'PAZ_C2', 45, 'SSR')) AS v(med, paz, giorno, tipo);
INSERT INTO righe_impegnativa VALUES
 (1, 'T1', 2), (1, 'T2', NULL), (1, 'T3', 1),
 (2, 'T4', 1), (2, 'T5', 3),
 (3, 'T6', 1), (4, 'T7', 1);
INSERT INTO terapie VALUES
 ('T1', 'PAZ_C1', 'A', '012345678', 'PB1', 1, NULL),
 ('T2', 'PAZ_C1', 'A', '023456789', '-1', 2, '947'),
 ('T3', 'PAZ_C1', 'H', '034567890', 'PB1', 1, NULL),
 ('T4', 'PAZ_C2', 'C', '045678901', 'PB2', 1, NULL),
 ('T5', 'PAZ_C2', 'A', '056789012', NULL, 1, '-225253475'),
 ('T6', 'PAZ_C1', 'A', '067890123', NULL, 1, NULL),
 ('T7', 'PAZ_C2', 'A', '078901234', NULL, 1, NULL);
INSERT INTO problemi VALUES ('PB1', 'PAZ_C1', '401.9'), ('PB2', 'PAZ_C2', '250.00');
