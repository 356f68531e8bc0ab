set client_min_messages = warning;
-- Trade imports of management/Frm_INRXTRADES.aspx (RJO Brien) and management/Frm_INGXTRADES.aspx
-- (Galaxy). Both read the same file: a header line, then one trade a line,
--   date (yyyy-mm-dd),trade number,client code (cnt_UCC),product (Products_Symbol),B or S,quantity,price
-- and differ only in the source they store with the trades (CustomerTrades_Source).
drop function if exists Import_RJOBrien_Trades(varchar, varchar, int, varchar, timestamp, timestamp, varchar, varchar);
drop function if exists Import_Galaxy_Trades(varchar, varchar, int, varchar, varchar, varchar, varchar, varchar);
drop function if exists Import_OpeningTrades_RJOBrien(varchar, varchar, int, int);
drop function if exists Import_OpeningTrades_Galaxy(varchar, varchar, int, int);
drop function if exists Import_Trades(varchar, varchar, varchar, int, varchar, date, date, varchar, varchar, boolean);
drop type if exists trade_import_line;

create type trade_import_line as (trade_date date, trade_number varchar, client_code varchar, product varchar,
    buy_sell char(1), quantity numeric, price numeric);

-- The work of all four procedures. Result sets: a message row (LOCKED, EXPIRED while the licence has
-- expired or for a trade dated after it, ERROR, or the delete's count), or [0] the summary per date
-- and client, [1] the clients and [2] the products the masters lack (nothing is stored while any is
-- missing). Opening trades replace the file's dates' ones.
create function Import_Trades(source varchar, filepath varchar, modifyuser varchar, segment int, companyid varchar,
    lockdate date, expiredate date, reimport varchar, "delete" varchar, opening boolean) returns setof refcursor as $$
declare
    lines trade_import_line[];
    dates date[];
    exchange varchar;
    removed int;
    c0 refcursor; c1 refcursor; c2 refcursor;
begin
    select array_agg(row(f[1]::date, f[2], f[3], f[4], upper(left(f[5], 1)), f[6]::numeric, f[7]::numeric)::trade_import_line)
      into lines
      from (select regexp_split_to_array(btrim(l, E' \t\r'), '\s*,\s*') f
              from unnest(string_to_array(pg_read_file(filepath), E'\n')) with ordinality t(l, n)
             where n > 1 and btrim(l, E' \t\r') <> '') x;
    select array_agg(distinct l.trade_date) into dates from unnest(lines) l;
    select exch_membershipType into exchange from tbl_master_companyExchange where exch_internalId = segment;

    if exists (select 1 from unnest(dates) d where d <= lockdate) then
        open c0 for select 'LOCKED: trades on or before ' || to_char(lockdate, 'DD-MM-YYYY') || ' are locked' as Message;
    elsif current_date > expiredate or exists (select 1 from unnest(dates) d where d > expiredate) then
        open c0 for select 'EXPIRED: the licence expired on ' || to_char(expiredate, 'DD-MM-YYYY') as Message;
    elsif "delete" = 'Y' then
        delete from trans_CustomerTrades
         where CustomerTrades_CompanyID = companyid and CustomerTrades_ExchangeSegment = segment
           and CustomerTrades_Source = source and not CustomerTrades_IsOpening
           and CustomerTrades_TradeDate::date = any(dates);
        get diagnostics removed = row_count;
        open c0 for select removed || ' trade(s) deleted' as Message;
        return next c0;
        return;
    elsif not opening and coalesce(reimport, 'N') <> 'Y' and exists (select 1 from trans_CustomerTrades
         where CustomerTrades_CompanyID = companyid and CustomerTrades_ExchangeSegment = segment
           and CustomerTrades_Source = source and not CustomerTrades_IsOpening
           and CustomerTrades_TradeDate::date = any(dates)) then
        open c0 for select 'ERROR: trades of this date are already imported; choose re-import' as Message;
    end if;
    if c0 is not null then
        open c1 for select null::varchar as ClientCode where false;
        open c2 for select null::varchar as Product where false;
        return next c0; return next c1; return next c2;
        return;
    end if;

    open c1 for select distinct l.client_code as ClientCode from unnest(lines) l
         where not exists (select 1 from tbl_master_contact join tbl_master_contactExchange on crg_cntId = cnt_internalId
                            where cnt_UCC = l.client_code and crg_company = companyid and crg_exchange = exchange)
         order by 1;
    open c2 for select distinct l.product as Product from unnest(lines) l
         where not exists (select 1 from Master_Products where Products_Symbol = l.product)
         order by 1;
    if not exists (select 1 from unnest(lines) l
         where not exists (select 1 from tbl_master_contact join tbl_master_contactExchange on crg_cntId = cnt_internalId
                            where cnt_UCC = l.client_code and crg_company = companyid and crg_exchange = exchange)
            or not exists (select 1 from Master_Products where Products_Symbol = l.product)) then
        delete from trans_CustomerTrades
         where CustomerTrades_CompanyID = companyid and CustomerTrades_ExchangeSegment = segment
           and CustomerTrades_Source = source and CustomerTrades_IsOpening = opening
           and CustomerTrades_TradeDate::date = any(dates);
        insert into trans_CustomerTrades (CustomerTrades_CompanyID, CustomerTrades_ExchangeSegment, CustomerTrades_TradeDate,
            CustomerTrades_TradeNumber, CustomerTrades_CustomerID, CustomerTrades_ProductID, CustomerTrades_BuySell,
            CustomerTrades_Quantity, CustomerTrades_Price, CustomerTrades_Source, CustomerTrades_IsOpening, CustomerTrades_CreateUser)
        select companyid, segment, l.trade_date, l.trade_number,
               (select cnt_internalId from tbl_master_contact join tbl_master_contactExchange on crg_cntId = cnt_internalId
                 where cnt_UCC = l.client_code and crg_company = companyid and crg_exchange = exchange limit 1),
               (select Products_ID from Master_Products where Products_Symbol = l.product limit 1),
               l.buy_sell, l.quantity, l.price, source, opening, modifyuser::int
          from unnest(lines) l;
        open c0 for select to_char(l.trade_date, 'DD-MM-YYYY') as TradeDate, l.client_code as ClientCode,
               count(*) as Trades, sum(l.quantity) as Quantity, sum(l.quantity * l.price) as Value
          from unnest(lines) l group by l.trade_date, l.client_code order by l.trade_date, l.client_code;
    else
        open c0 for select null::varchar as TradeDate where false;
    end if;
    return next c0; return next c1; return next c2;
end
$$ language plpgsql;

create function Import_RJOBrien_Trades(FilePath varchar, ModifyUser varchar, ExcSegmt int, CompanyID varchar,
    LckTradeDate timestamp, ExpireDate timestamp, ReImport varchar default 'N', "delete" varchar default 'N')
    returns setof refcursor as $$
    select Import_Trades('RJOBrien', FilePath, ModifyUser, ExcSegmt, CompanyID, LckTradeDate::date, ExpireDate::date, ReImport, "delete", false)
$$ language sql;

create function Import_Galaxy_Trades(FilePath varchar, ModifyUser varchar, ExcSegmt int, CompanyID varchar,
    LckTradeDate varchar, ExpireDate varchar, ReImport varchar default 'N', "delete" varchar default 'N')
    returns setof refcursor as $$
    select Import_Trades('Galaxy', FilePath, ModifyUser, ExcSegmt, CompanyID, LckTradeDate::date, ExpireDate::date, ReImport, "delete", false)
$$ language sql;

create function Import_OpeningTrades_RJOBrien(FilePath varchar, CompanyID varchar, SegmentID int, ModifyUser int)
    returns setof refcursor as $$
    select Import_Trades('RJOBrien', FilePath, ModifyUser::varchar, SegmentID, CompanyID, null, null, 'Y', 'N', true)
$$ language sql;

create function Import_OpeningTrades_Galaxy(FilePath varchar, CompanyID varchar, SegmentID int, ModifyUser int)
    returns setof refcursor as $$
    select Import_Trades('Galaxy', FilePath, ModifyUser::varchar, SegmentID, CompanyID, null, null, 'Y', 'N', true)
$$ language sql;
