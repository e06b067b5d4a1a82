-- schema.sql: the tables of the product database (one database per customer, all of one schema),
-- as the T-SQL in src/*.cs reads and writes them. Run once by the SQL Server stand-in (stubs/sqlserver)
-- when it creates a database. Tables only, no rows: the data is the operator's.
-- Conventions: ids int; money, prices and balances decimal(18,2); dates and times nvarchar(50) holding
-- text as the code writes it ('dd.MM.yyyy', 'HH:mm:ss', or both joined by a space); flags int.
-- An IDENTITY column is the key that the code's inserts leave out; where the code inserts without a
-- column list, the columns after the IDENTITY column follow the order of the values (noted per table).

CREATE TABLE android_aktif_versiyon (
    versiyon_kodu nvarchar(50) NULL
);

CREATE TABLE android_lis (
    lis_key nvarchar(100) NULL,
    bit_tarih nvarchar(50) NULL,
    bit_saat nvarchar(50) NULL
);

CREATE TABLE arac_depo (
    arac_id int NULL,
    adet int NULL
);

CREATE TABLE bilgi (
    bilgi_id int NULL,
    bilgi_adi nvarchar(255) NULL,
    ws_adi nvarchar(255) NULL
);

CREATE TABLE bilgisayarlar (
    id int IDENTITY(1,1) PRIMARY KEY,
    yet_p_id int NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    lisans_key nvarchar(100) NULL,
    bil_unq_id nvarchar(255) NULL,
    durum int NULL,
    kul_p_id int NULL
);

CREATE TABLE cihaz_bolge (
    c_bolge_id int NULL,
    c_bolge_adi nvarchar(255) NULL
);

CREATE TABLE cihaz_depo (
    cihaz_id int NULL,
    sira int NULL,
    u_id int NULL,
    spiral_tip int NULL,
    sira_1 int NULL
);

CREATE TABLE cihaz_dolap (
    cihaz_id int NULL,
    adet int NULL
);

CREATE TABLE cihaz_gruplari (
    c_grup_id int NULL,
    sip_bas_saat nvarchar(50) NULL,
    sip_bit_saat nvarchar(50) NULL
);

CREATE TABLE cihaz_konumlari (
    id int IDENTITY(1,1) PRIMARY KEY,
    cihaz_id int NULL,
    mac_adres nvarchar(50) NULL,
    glat nvarchar(50) NULL,
    glng nvarchar(50) NULL,
    gdogruluk nvarchar(50) NULL,
    gglat nvarchar(50) NULL,
    gglng nvarchar(50) NULL,
    ggdogruluk nvarchar(50) NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    srvTarih nvarchar(50) NULL,
    srvSaat nvarchar(50) NULL,
    ipadres nvarchar(50) NULL
);

CREATE TABLE cihaz_model (
    c_model_id int NULL,
    c_model_adi nvarchar(255) NULL
);

CREATE TABLE cihaz_stok_hareket (
    id int IDENTITY(1,1) PRIMARY KEY,
    cihaz_id int NULL,
    u_id int NULL,
    adet int NULL,
    p_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    ilkgiris int NULL,
    sira int NULL,
    nereden int NULL,
    bas_tarih nvarchar(50) NULL,
    bas_saat nvarchar(50) NULL,
    har_tip int NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    dol_u_satis_fiyat decimal(18,2) NULL,
    dol_u_alis_fiyat decimal(18,2) NULL
);

CREATE TABLE cihaz_tip (
    c_tip_id int NULL,
    c_tip_adi nvarchar(255) NULL
);

CREATE TABLE cihazlar (
    cihaz_id int NULL,
    f_id int NULL,
    c_tip_id int NULL,
    c_model_id int NULL,
    c_bolge_id int NULL,
    c_bolge_ad nvarchar(255) NULL,
    c_nsiz_id int NULL,
    c_gizlimi int NULL DEFAULT 0,
    ic_grup_id int NULL,
    arac_id int NULL,
    vend_mac nvarchar(50) NULL,
    vend_pass nvarchar(50) NULL,
    cihaz_konum nvarchar(255) NULL,
    son_dol_zaman nvarchar(50) NULL
);

CREATE TABLE firmalar (
    f_id int NULL,
    f_adi nvarchar(255) NULL,
    f_gizlimi int NULL DEFAULT 0
);

CREATE TABLE icecek (
    ic_id int NULL,
    ic_adi nvarchar(255) NULL
);

CREATE TABLE icecek_fiyat (
    f_id int NULL,
    ic_id int NULL,
    tl decimal(18,2) NULL
);

CREATE TABLE icecek_grup_tanim (
    ic_grup_id int NULL,
    sira int NULL,
    ic_id int NULL
);

CREATE TABLE icecek_recete (
    ic_grup_id int NULL,
    ic_id int NULL,
    sira int NULL,
    u_id int NULL,
    ihtiyac decimal(18,2) NULL
);

CREATE TABLE log_bakiye (
    id int IDENTITY(1,1) PRIMARY KEY,
    uye_id int NULL,
    eklenen decimal(18,2) NULL,
    amount decimal(18,2) NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    yontem nvarchar(100) NULL,
    cihaz_id int NULL
);

-- positional insert (vend_sales_jalnozo kart_sorgula_isg): mac_adres, cardhex, tarih, saat
CREATE TABLE log_bakiye_sorgu (
    id int IDENTITY(1,1) PRIMARY KEY,
    mac_adres nvarchar(50) NULL,
    cardhex nvarchar(50) NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    durum int NULL,
    uye_id int NULL,
    kart_id nvarchar(50) NULL,
    kayit_tarih nvarchar(50) NULL,
    kayit_saat nvarchar(50) NULL,
    oto_id int NULL
);

CREATE TABLE log_bakiye_sorgu_karekod (
    id int IDENTITY(1,1) PRIMARY KEY,
    uye_id int NULL,
    kart_id nvarchar(50) NULL,
    kayit_tarih nvarchar(50) NULL,
    kayit_saat nvarchar(50) NULL,
    oto_id int NULL
);

-- positional insert: cihaz_id, tarih, saat, p_id, arac_id
CREATE TABLE log_cihaz_stok_hareket_cikisdepo (
    id int IDENTITY(1,1) PRIMARY KEY,
    cihaz_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    p_id int NULL,
    arac_id int NULL
);

-- positional insert: kartid, tarih, saat, durum
CREATE TABLE log_kart_sorgu (
    id int IDENTITY(1,1) PRIMARY KEY,
    kartid nvarchar(50) NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    durum int NULL
);

CREATE TABLE log_session (
    id int IDENTITY(1,1) PRIMARY KEY,
    session_key nvarchar(100) NULL,
    p_id int NULL,
    bil_unq_id nvarchar(255) NULL,
    ses_bas_tarih nvarchar(50) NULL,
    ses_bas_saat nvarchar(50) NULL,
    ses_bit_tarih nvarchar(50) NULL,
    ses_bit_saat nvarchar(50) NULL,
    durum int NULL
);

CREATE TABLE log_sorgu (
    id int IDENTITY(1,1) PRIMARY KEY,
    sorgu nvarchar(max) NULL,
    ph_bilgi nvarchar(255) NULL,
    vsk nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    thread_id nvarchar(50) NULL,
    host_name nvarchar(255) NULL,
    durum int NULL
);

CREATE TABLE log_webservis (
    id int IDENTITY(1,1) PRIMARY KEY,
    query_icerik nvarchar(max) NULL,
    query_tipi nvarchar(255) NULL,
    p_id int NULL,
    ph_bilgi nvarchar(255) NULL,
    vsk nvarchar(50) NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    host_name nvarchar(255) NULL,
    durum int NULL
);

CREATE TABLE log_win_webservis (
    id int IDENTITY(1,1) PRIMARY KEY,
    query_icerik nvarchar(max) NULL,
    query_kaynak nvarchar(255) NULL,
    query_tipi nvarchar(255) NULL,
    p_id int NULL,
    session_key nvarchar(100) NULL,
    vsk nvarchar(50) NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    host_name nvarchar(255) NULL,
    durum int NULL
);

CREATE TABLE log_yet_cihaz (
    id int IDENTITY(1,1) PRIMARY KEY,
    ip_adres nvarchar(50) NULL,
    thread_id nvarchar(50) NULL,
    device_name nvarchar(255) NULL
);

CREATE TABLE otomat_durum (
    id int IDENTITY(1,1) PRIMARY KEY,
    mac_adres nvarchar(50) NULL,
    cihaz_id int NULL,
    pass nvarchar(50) NULL,
    tarihSaat nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    durumTipi int NULL,
    durum int NULL
);

-- positional insert (record_json, sale_rf_kart): oto_id, kayit_id, tarih, saat, sira, sat_u_fiyat, ip_adres, kay_tarih, kay_saat
CREATE TABLE otomat_satis (
    satis_id int IDENTITY(1,1) PRIMARY KEY,
    oto_id int NULL,
    kayit_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    sira int NULL,
    sat_u_fiyat decimal(18,2) NULL,
    ip_adres nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    satis_tipi int NULL,
    kart_id int NULL,
    u_id int NULL,
    sat_u_alis_fiyat decimal(18,2) NULL,
    mac_adres nvarchar(50) NULL,
    kart_no nvarchar(50) NULL
);

CREATE TABLE otomat_satis_karekod (
    satis_id int IDENTITY(1,1) PRIMARY KEY,
    oto_id int NULL,
    kayit_id int NULL,
    satis_tipi int NULL,
    kart_no nvarchar(50) NULL,
    u_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    sira int NULL,
    sat_u_fiyat decimal(18,2) NULL,
    sat_u_alis_fiyat decimal(18,2) NULL,
    ip_adres nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    mac_adres nvarchar(50) NULL
);

-- positional insert (the _m form): veri, kay_tarih, kay_saat, ip_adres, mac_adres
CREATE TABLE otomat_satis_log (
    id int IDENTITY(1,1) PRIMARY KEY,
    veri nvarchar(max) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    mac_adres nvarchar(50) NULL
);

CREATE TABLE otomat_satis_stok_recete (
    oto_id int NULL,
    u_id int NULL,
    adet int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL
);

CREATE TABLE otomat_satis_test2 (
    satis_id int IDENTITY(1,1) PRIMARY KEY,
    oto_id int NULL,
    kayit_id int NULL,
    satis_tipi int NULL,
    kart_id int NULL,
    u_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    sira int NULL,
    sat_u_fiyat decimal(18,2) NULL,
    sat_u_alis_fiyat decimal(18,2) NULL,
    ip_adres nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    mac_adres nvarchar(50) NULL
);

CREATE TABLE personel_depo (
    p_id int NULL,
    adet int NULL
);

CREATE TABLE personel_urun_guncel_tanim (
    cihaz_id int NULL,
    p_id int NULL,
    durum int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL
);

CREATE TABLE personeller (
    p_id int NULL,
    adi nvarchar(100) NULL,
    soyadi nvarchar(100) NULL,
    k_adi nvarchar(100) NULL,
    pass nvarchar(100) NULL,
    y_id int NULL,
    c_grup_id int NULL,
    depo_id int NULL,
    yet_arac_id int NULL,
    gonder_update int NULL DEFAULT 0,
    tel_vt_gunc int NULL DEFAULT 0,
    hotspot_durum int NULL DEFAULT 0
);

-- positional insert (the long form): kart_hex, kart_dec, kay_tarih, kay_saat, ip_adres, y_id, bakiye, adi_soyadi
CREATE TABLE rf_kartlar (
    id int IDENTITY(1,1) PRIMARY KEY,
    kart_hex nvarchar(50) NULL,
    kart_dec nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    y_id int NULL,
    bakiye decimal(18,2) NULL,
    adi_soyadi nvarchar(255) NULL
);

-- positional insert: tel_adi (k_adi + '_' + vsk), ph_bilgi
CREATE TABLE telefonlar (
    tel_id int IDENTITY(1,1) PRIMARY KEY,
    tel_adi nvarchar(255) NULL,
    ph_bilgi nvarchar(255) NULL
);

CREATE TABLE telemetri_ayar (
    tel_id int NULL,
    cihaz_id int NULL,
    mac_adres nvarchar(50) NULL,
    tel_pass nvarchar(50) NULL,
    firmware_vsk int NULL DEFAULT 0,
    gonder_update int NULL DEFAULT 0,
    satis_durum int NULL DEFAULT 0,
    tel_durum int NULL DEFAULT 0,
    bid int NULL DEFAULT 0,
    da int NULL DEFAULT 0,
    mpmi int NULL DEFAULT 0,
    card_durum int NULL DEFAULT 0,
    ap_durum int NULL DEFAULT 0,
    service_ip1 nvarchar(100) NULL,
    service_ip2 nvarchar(100) NULL,
    serviceName nvarchar(100) NULL
);

CREATE TABLE telemetri_ayar_log (
    id int IDENTITY(1,1) PRIMARY KEY,
    tel_id int NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    mac_adres nvarchar(50) NULL,
    ayar_log nvarchar(max) NULL,
    vsk nvarchar(50) NULL,
    tel_mac_adres nvarchar(50) NULL
);

-- positional insert: mac_adres, cihaz_id, tarih, saat, ip_adres, kay_tarih, kay_saat, komut, mdbdurum
CREATE TABLE telemetri_durum (
    tel_durum_id int IDENTITY(1,1) PRIMARY KEY,
    mac_adres nvarchar(50) NULL,
    cihaz_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    komut nvarchar(255) NULL,
    mdbdurum nvarchar(255) NULL
);

-- positional insert: mac_adres, cihaz_id, tarih, saat, ip_adres, kay_tarih, kay_saat, komut, mdbdurum
CREATE TABLE telemetri_durum_log (
    tel_durum_id int IDENTITY(1,1) PRIMARY KEY,
    mac_adres nvarchar(50) NULL,
    cihaz_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    komut nvarchar(255) NULL,
    mdbdurum nvarchar(255) NULL
);

-- insert ... select without a column list: cihaz_id, sondolzaman, sonsatzaman, sondurumzaman
CREATE TABLE telemetri_durum_zaman_log (
    cihaz_id int NULL,
    sondolzaman nvarchar(50) NULL,
    sonsatzaman nvarchar(50) NULL,
    sondurumzaman nvarchar(50) NULL
);

CREATE TABLE telemetri_fiyat (
    cihaz_id int NULL,
    sira int NULL,
    tl decimal(18,2) NULL
);

CREATE TABLE telemetri_komut (
    tel_kom_id int IDENTITY(1,1) PRIMARY KEY,
    cihaz_id int NULL,
    uye_id int NULL,
    telemetri_mac nvarchar(50) NULL,
    ph_bilgi nvarchar(255) NULL,
    tel_pass nvarchar(50) NULL,
    komut nvarchar(255) NULL,
    durum int NULL,
    kay_tarih nvarchar(50) NULL,
    tam_tarih nvarchar(50) NULL
);

-- positional insert: mac_adres, cihaz_id, tarih, saat, ip_adres, kay_tarih, kay_saat, komut
CREATE TABLE telemetri_spiral_durum (
    id int IDENTITY(1,1) PRIMARY KEY,
    mac_adres nvarchar(50) NULL,
    cihaz_id int NULL,
    tarih nvarchar(50) NULL,
    saat nvarchar(50) NULL,
    ip_adres nvarchar(50) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    komut nvarchar(255) NULL
);

CREATE TABLE urun_birim_tip (
    u_birim_tip_id int NULL,
    u_birim_tip_adi nvarchar(255) NULL
);

CREATE TABLE urun_fiyat (
    f_id int NULL,
    u_id int NULL,
    tl decimal(18,2) NULL
);

CREATE TABLE urunler (
    u_id int NULL,
    u_adi nvarchar(255) NULL,
    u_alis_fiyat decimal(18,2) NULL,
    gr_tip int NULL,
    gr_birim decimal(18,2) NULL
);

CREATE TABLE uyeler (
    uye_id int IDENTITY(1,1) PRIMARY KEY,
    uye_email nvarchar(255) NULL,
    cardhex nvarchar(50) NULL,
    kartid nvarchar(50) NULL,
    uye_durum int NULL,
    yetki_id int NULL,
    bakiye decimal(18,2) NULL,
    bakiye2 decimal(18,2) NULL,
    bakiye_adet decimal(18,2) NULL,
    puan decimal(18,2) NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    sorgu_tarih nvarchar(50) NULL,
    sorgu_cihaz_id int NULL,
    isg_limitsure int NULL,
    tip1 int NULL,
    tip1_time nvarchar(50) NULL,
    tip2 int NULL,
    tip2_time nvarchar(50) NULL,
    tip3 int NULL,
    tip3_time nvarchar(50) NULL,
    tip4 int NULL,
    tip4_time nvarchar(50) NULL,
    tip5 int NULL,
    tip5_time nvarchar(50) NULL,
    tip6 int NULL,
    tip6_time nvarchar(50) NULL,
    tip7 int NULL,
    tip7_time nvarchar(50) NULL,
    tip8 int NULL,
    tip8_time nvarchar(50) NULL,
    tip9 int NULL,
    tip9_time nvarchar(50) NULL,
    tip10 int NULL,
    tip10_time nvarchar(50) NULL,
    tip11 int NULL,
    tip11_time nvarchar(50) NULL,
    tip12 int NULL,
    tip12_time nvarchar(50) NULL,
    tip13 int NULL,
    tip13_time nvarchar(50) NULL,
    AdiSoyadi nvarchar(255) NULL,
    Eposta nvarchar(255) NULL
);

CREATE TABLE uyeler_elnonor (
    uye_id int IDENTITY(1,1) PRIMARY KEY,
    uye_email nvarchar(255) NULL,
    cardhex nvarchar(50) NULL,
    uye_durum int NULL,
    kay_tarih nvarchar(50) NULL,
    kay_saat nvarchar(50) NULL,
    bakiye decimal(18,2) NULL
);

CREATE TABLE uyeler_karekod (
    uye_id int NULL,
    cardhex nvarchar(50) NULL,
    uye_durum int NULL,
    bakiye decimal(18,2) NULL
);

CREATE TABLE ws_liste (
    ws_adi nvarchar(255) NULL
);

CREATE TABLE yetkiler (
    y_id int NULL
);

GO
-- the time between two moments as text (days, hours, minutes), called by the Android app's maps queries
CREATE FUNCTION dbo.CalculateTimeDifference (@bas datetime, @bit datetime)
RETURNS nvarchar(50)
AS
BEGIN
    RETURN CONVERT(nvarchar(20), DATEDIFF(minute, @bas, @bit) / 1440) + ' gun ' + CONVERT(nvarchar(20), DATEDIFF(minute, @bas, @bit) % 1440 / 60) + ' saat ' + CONVERT(nvarchar(20), DATEDIFF(minute, @bas, @bit) % 60) + ' dk'
END
