-- The closing rates imports (management/Closingrateiframe.aspx).
-- Bhavcopy/MD (kinds 1, 2): the exchange's CM bhavcopy CSV, a header line, then
--   SYMBOL,SERIES,OPEN,HIGH,LOW,CLOSE,LAST,PREVCLOSE,TOTTRDQTY,TOTTRDVAL,TIMESTAMP(dd-MON-yyyy),TOTALTRADES,ISIN[,]
-- NAV (kind 4): a header line "Scheme Code,ISIN,Scheme Name,NAV,Date", then one line a scheme, date dd-MON-yyyy.
-- MS report (kind 3): the page writes its data lines as symbol|series|prev close|open|high|low|close|traded qty|traded value.

-- The day's prices of each security of an exchange segment.
drop table if exists Trans_DailyStatistics cascade;
create table Trans_DailyStatistics (
    DailyStat_ID serial primary key,
    DailyStat_Date timestamp not null,
    DailyStat_ExchangeSegmentID int not null,
    DailyStat_Symbol varchar(50) not null,
    DailyStat_Series varchar(10),
    DailyStat_ISIN varchar(12),
    DailyStat_Open numeric(18,4),
    DailyStat_High numeric(18,4),
    DailyStat_Low numeric(18,4),
    DailyStat_Close numeric(18,4),
    DailyStat_Last numeric(18,4),
    DailyStat_PrevClose numeric(18,4),
    DailyStat_TotalTradedQty numeric(18,0),
    DailyStat_TotalTradedValue numeric(22,2),
    DailyStat_TotalTrades int
);

drop table if exists Trans_DailyNAV cascade;
create table Trans_DailyNAV (
    DailyNAV_ID serial primary key,
    DailyNAV_Date timestamp not null,
    DailyNAV_ExchangeSegmentID int not null,
    DailyNAV_SchemeCode varchar(20) not null,
    DailyNAV_ISIN varchar(12),
    DailyNAV_SchemeName varchar(200),
    DailyNAV_NAV numeric(18,4)
);

-- Stores the bhavcopy's prices, replacing those of its dates in the segment.
create or replace function SP_Trans_DailyStatistics(Module varchar, FilePath varchar, EXCHNAGESEGMENT varchar, out rows_affected int) as $$
begin
    with f as (select string_to_array(trim(l), ',') f from regexp_split_to_table(pg_read_file(FilePath), E'\r?\n') l
               where trim(l) <> '' and upper(split_part(l, ',', 1)) <> 'SYMBOL'),
         d as (delete from Trans_DailyStatistics s using (select distinct to_date(f[11], 'DD-MON-YYYY') dt from f) x
               where s.DailyStat_Date = x.dt and s.DailyStat_ExchangeSegmentID = EXCHNAGESEGMENT::int)
    insert into Trans_DailyStatistics (DailyStat_Date, DailyStat_ExchangeSegmentID, DailyStat_Symbol, DailyStat_Series, DailyStat_Open,
        DailyStat_High, DailyStat_Low, DailyStat_Close, DailyStat_Last, DailyStat_PrevClose, DailyStat_TotalTradedQty,
        DailyStat_TotalTradedValue, DailyStat_TotalTrades, DailyStat_ISIN)
    select to_date(f[11], 'DD-MON-YYYY'), EXCHNAGESEGMENT::int, f[1], f[2], f[3]::numeric, f[4]::numeric, f[5]::numeric, f[6]::numeric,
        f[7]::numeric, f[8]::numeric, f[9]::numeric, f[10]::numeric, f[12]::int, f[13]
    from f;
    get diagnostics rows_affected = row_count;
end
$$ language plpgsql;

-- Stores the NAV file's NAVs, replacing those of its dates in the segment.
create or replace function Import_NSEDailyNAV(Module varchar, FilePath varchar, EXCHNAGESEGMENT varchar, out rows_affected int) as $$
begin
    with f as (select string_to_array(trim(l), ',') f from regexp_split_to_table(pg_read_file(FilePath), E'\r?\n') l
               where trim(l) <> '' and lower(split_part(l, ',', 1)) <> 'scheme code'),
         d as (delete from Trans_DailyNAV n using (select distinct to_date(f[5], 'DD-MON-YYYY') dt from f) x
               where n.DailyNAV_Date = x.dt and n.DailyNAV_ExchangeSegmentID = EXCHNAGESEGMENT::int)
    insert into Trans_DailyNAV (DailyNAV_Date, DailyNAV_ExchangeSegmentID, DailyNAV_SchemeCode, DailyNAV_ISIN, DailyNAV_SchemeName, DailyNAV_NAV)
    select to_date(f[5], 'DD-MON-YYYY'), EXCHNAGESEGMENT::int, f[1], f[2], f[3], f[4]::numeric
    from f;
    get diagnostics rows_affected = row_count;
end
$$ language plpgsql;

-- Stores the MS report's lines as the closing rates of Date in NSE-CM (exchange segment 1), replacing that date's.
create or replace function SP_INSUP_NSECMClosingRates(Module varchar, FilePath varchar, "date" varchar, out rows_affected int) as $$
begin
    delete from Trans_DailyStatistics s where s.DailyStat_Date = "date"::date and s.DailyStat_ExchangeSegmentID = 1;
    insert into Trans_DailyStatistics (DailyStat_Date, DailyStat_ExchangeSegmentID, DailyStat_Symbol, DailyStat_Series, DailyStat_PrevClose,
        DailyStat_Open, DailyStat_High, DailyStat_Low, DailyStat_Close, DailyStat_TotalTradedQty, DailyStat_TotalTradedValue)
    select "date"::date, 1, f[1], f[2], f[3]::numeric, f[4]::numeric, f[5]::numeric, f[6]::numeric, f[7]::numeric, f[8]::numeric, f[9]::numeric
    from (select string_to_array(trim(l), '|') f from regexp_split_to_table(pg_read_file(FilePath), E'\r?\n') l where trim(l) <> '') r;
    get diagnostics rows_affected = row_count;
end
$$ language plpgsql;
