-- ImportMargin_BSECOMM.aspx: import a BSE commodity margin file.
-- The file: one contract a line, "date,contract,initial margin %,extreme loss margin %", the date
-- as dd-MM-yyyy, e.g. 10-12-2026,GOLDM05FEB2027,6.5,1.

drop table if exists Trans_MarginBSECOMM cascade;
create table Trans_MarginBSECOMM (
    MarginBSECOMM_ID serial primary key,
    MarginBSECOMM_CompanyID varchar(10) not null,
    MarginBSECOMM_ExchangeSegment int not null,
    MarginBSECOMM_Date date not null,
    MarginBSECOMM_Contract varchar(50) not null,
    MarginBSECOMM_InitialMargin numeric(18,4),
    MarginBSECOMM_ELM numeric(18,4),
    MarginBSECOMM_CreateUser int,
    MarginBSECOMM_CreateDateTime timestamp default now()
);

-- Stores the file's rates for the company and segment, replacing its dates' earlier rates.
create or replace function Import_Margin_BSECOMM(Module varchar, FilePath varchar, ModifyUser int, ExcSegmt int, ExchangeTrades_CompanyID varchar)
returns table(rows_affected int) as $$
declare
    lines text[] := array(select l from regexp_split_to_table(pg_read_file(FilePath), E'\r?\n') l where trim(l) <> '');
begin
    delete from Trans_MarginBSECOMM
     where MarginBSECOMM_CompanyID = ExchangeTrades_CompanyID and MarginBSECOMM_ExchangeSegment = ExcSegmt
       and MarginBSECOMM_Date in (select to_date(trim(split_part(l, ',', 1)), 'DD-MM-YYYY') from unnest(lines) l);

    insert into Trans_MarginBSECOMM (MarginBSECOMM_CompanyID, MarginBSECOMM_ExchangeSegment, MarginBSECOMM_Date,
        MarginBSECOMM_Contract, MarginBSECOMM_InitialMargin, MarginBSECOMM_ELM, MarginBSECOMM_CreateUser)
    select ExchangeTrades_CompanyID, ExcSegmt, to_date(trim(split_part(l, ',', 1)), 'DD-MM-YYYY'),
           trim(split_part(l, ',', 2)), trim(split_part(l, ',', 3))::numeric, trim(split_part(l, ',', 4))::numeric, ModifyUser
      from unnest(lines) l;

    return query select coalesce(array_length(lines, 1), 0);
end
$$ language plpgsql;
