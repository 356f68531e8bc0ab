-- The daily VaR margin import (management/DailyVariframe.aspx).
-- The file (C_VAR1_ddMMyyyy_n): a header record "10,ddMMyyyy[,...]", then one record a security
-- "20,symbol,series,ISIN,security VaR,index VaR,VaR margin,extreme loss rate,adhoc margin,applicable margin rate".

-- The work table the file is loaded into, one record a row, fields as they come.
drop table if exists TempTableMarginVar cascade;
create table TempTableMarginVar (
    RecordType varchar(10),
    Symbol varchar(50),             -- the header record's date (ddMMyyyy)
    Series varchar(10),
    ISIN varchar(20),
    SecurityVar varchar(20),
    IndexVar varchar(20),
    VarMargin varchar(20),
    ExtremeLossRate varchar(20),
    AdhocMargin varchar(20),
    ApplicableMarginRate varchar(20)
);

drop table if exists Trans_DailyVar cascade;
create table Trans_DailyVar (
    DailyVar_ID serial primary key,
    DailyVar_Date timestamp not null,
    DailyVar_ExchangeSegmentID int,
    DailyVar_Symbol varchar(50) not null,
    DailyVar_Series varchar(10),
    DailyVar_ISIN varchar(20),
    DailyVar_SecurityVar numeric(18,2),
    DailyVar_IndexVar numeric(18,2),
    DailyVar_VarMargin numeric(18,2),
    DailyVar_ExtremeLossRate numeric(18,2),
    DailyVar_AdhocMargin numeric(18,2),
    DailyVar_ApplicableMarginRate numeric(18,2),
    DailyVar_CreateUser int,
    DailyVar_CreateDateTime timestamp
);

-- Empties the named work table and loads the file's comma-separated records into it.
create or replace function CsvBulkImportVar(FilePath varchar, TempTableName varchar, out rows_affected int) as $$
begin
    execute format('truncate table %I', lower(TempTableName));
    execute format('insert into %I select f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10]'
        || ' from (select string_to_array(trim(l), '','') f from regexp_split_to_table(pg_read_file($1), ''\r?\n'') l'
        || ' where trim(l) <> '''') r', lower(TempTableName)) using FilePath;
    get diagnostics rows_affected = row_count;
end
$$ language plpgsql;

-- CheckDuplicateData: the stored rows of FileDate.
-- DailyVar: replaces the rates of the work table's date (its header record) with the work table's records.
create or replace function SP_INSUP_Trans_DailyVar(Module varchar, ModifyUser varchar, FileDate varchar,
    ExcSegmt varchar default null, FilePath varchar default null)
returns table (DailyVar_Date timestamp, DailyVar_Symbol varchar, DailyVar_Series varchar, DailyVar_VarMargin numeric) as $$
declare
    vardate timestamp;
begin
    if Module = 'CheckDuplicateData' then
        return query select v.DailyVar_Date, v.DailyVar_Symbol, v.DailyVar_Series, v.DailyVar_VarMargin
            from Trans_DailyVar v where v.DailyVar_Date = FileDate::date;
    elsif Module = 'DailyVar' then
        select to_date(t.Symbol, 'DDMMYYYY') into vardate from TempTableMarginVar t where t.RecordType = '10' limit 1;
        delete from Trans_DailyVar v where v.DailyVar_Date = vardate and v.DailyVar_ExchangeSegmentID = ExcSegmt::int;
        insert into Trans_DailyVar (DailyVar_Date, DailyVar_ExchangeSegmentID, DailyVar_Symbol, DailyVar_Series, DailyVar_ISIN,
            DailyVar_SecurityVar, DailyVar_IndexVar, DailyVar_VarMargin, DailyVar_ExtremeLossRate, DailyVar_AdhocMargin,
            DailyVar_ApplicableMarginRate, DailyVar_CreateUser, DailyVar_CreateDateTime)
        select vardate, ExcSegmt::int, t.Symbol, t.Series, t.ISIN, t.SecurityVar::numeric, t.IndexVar::numeric, t.VarMargin::numeric,
            t.ExtremeLossRate::numeric, t.AdhocMargin::numeric, t.ApplicableMarginRate::numeric, ModifyUser::int, FileDate::timestamp
        from TempTableMarginVar t where t.RecordType = '20';
    end if;
end
$$ language plpgsql;
