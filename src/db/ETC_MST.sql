-- ETC_MST.mdb: マスターデータベース
-- ITC_MASTER: 料金所コード（路線2桁＋IC3桁）→ 路線名・IC名
CREATE TABLE ITC_MASTER (
    IC_CODE     TEXT PRIMARY KEY,
    ROAD_NAME   TEXT,
    IC_NAME     TEXT
);

INSERT INTO ITC_MASTER VALUES ('01001', '東名高速', '東京');
INSERT INTO ITC_MASTER VALUES ('01016', '東名高速', '厚木');
INSERT INTO ITC_MASTER VALUES ('02005', '名神高速', '小牧');
INSERT INTO ITC_MASTER VALUES ('02020', '名神高速', '京都東');
INSERT INTO ITC_MASTER VALUES ('03001', '首都高速', '霞が関');

-- JID_MASTER: 事業者ID（FROM～TO の範囲）と料金所コード → 事業者名・車種名
-- IC_CODE が NULL の行はその事業者の全料金所に当たる
CREATE TABLE JID_MASTER (
    JID_CODE_FROM   INT,
    JID_CODE_TO     INT,
    IC_CODE         TEXT,
    JID_NAME        TEXT,
    CAR_NAME1       TEXT,
    CAR_NAME2       TEXT,
    CAR_NAME3       TEXT,
    CAR_NAME4       TEXT,
    CAR_NAME5       TEXT,
    CAR_NAME6       TEXT,
    CAR_NAME255     TEXT
);

INSERT INTO JID_MASTER VALUES (1, 1, NULL, '首都高速', '普通車', '中型車', '大型車', '特大車', '軽自動車等', '二輪車', 'その他');
INSERT INTO JID_MASTER VALUES (3, 3, NULL, '中日本高速', '普通車', '中型車', '大型車', '特大車', '軽自動車等', '二輪車', 'その他');
INSERT INTO JID_MASTER VALUES (3, 3, '01001', '中日本高速', '普通車', '中型車', '大型車', '特大車', '軽自動車等', '二輪車', 'その他車種');
INSERT INTO JID_MASTER VALUES (4, 4, NULL, '西日本高速', '普通車', '中型車', '大型車', '特大車', '軽自動車等', '二輪車', 'その他');
INSERT INTO JID_MASTER VALUES (100, 199, NULL, '地方道路公社', '普通車', '中型車', '大型車', '特大車', '軽自動車等', '二輪車', 'その他');

-- MST_VERSION: マスターの版数
CREATE TABLE MST_VERSION (
    MST_VER     TEXT
);

INSERT INTO MST_VERSION VALUES ('2026.11');
