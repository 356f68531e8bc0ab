set client_min_messages = warning;
-- The trades listed by management/splittrades.aspx.
drop function if exists Sp_SplitTrades(int, varchar, timestamp, varchar, varchar, varchar, varchar, varchar, varchar, varchar);

-- With type SELECT: the company's trades of that segment and date (and settlement on NSE-CM / BSE-CM)
-- for client and product ('ALL' or the page's quoted, comma-joined ids, bound as arrays) and custid
-- ('ALL' or the page's given "(customertrades_tradecategory LIKE 'X%' or ...)" condition, used as it is).
create function Sp_SplitTrades(segment int, Companyid varchar, "date" timestamp, client varchar, product varchar,
    MasterSegment varchar, SettNo varchar, SetType varchar, "type" varchar, custid varchar default 'ALL')
    returns table (TradeID int, TradeNumber varchar, ClientCode varchar, ClientName varchar, Scrip varchar, Category varchar,
                   BuySell char(1), Quantity numeric, Price numeric, Locked boolean) as $$
begin
    if upper("type") <> 'SELECT' then return; end if;
    return query execute $q$
    select CustomerTrades_ID, CustomerTrades_TradeNumber, cnt_UCC, cnt_firstName, Products_Symbol, CustomerTrades_TradeCategory,
           CustomerTrades_BuySell, CustomerTrades_Quantity, CustomerTrades_Price, CustomerTrades_IsLocked
      from trans_CustomerTrades
      left join tbl_master_contact on cnt_internalId = CustomerTrades_CustomerID
      left join Master_Products on Products_ID = CustomerTrades_ProductID
     where CustomerTrades_CompanyID = $1 and CustomerTrades_ExchangeSegment = $2
       and CustomerTrades_TradeDate::date = $3::date
       and ($4 not in ('1', '4') or (CustomerTrades_SettlementNumber = $5 and CustomerTrades_SettlementType = $6))
       and ($7 = 'ALL' or CustomerTrades_CustomerID = any(string_to_array(replace($7, '''', ''), ',')))
       and ($8 = 'ALL' or CustomerTrades_ProductID::varchar = any(string_to_array(replace($8, '''', ''), ',')))$q$
      || case when coalesce(custid, 'ALL') = 'ALL' then '' else ' and ' || custid end
      || ' order by CustomerTrades_ID'
    using Companyid, segment, "date", MasterSegment, SettNo, SetType, client, product;
end
$$ language plpgsql;

-- Trades of two clients on the NSE-CM seed settlement 2026240 N (ends 2026-12-10); products 1 RELIANCE, 2 INFY.
delete from trans_CustomerTrades where CustomerTrades_Source = 'SplitSeed';
insert into trans_CustomerTrades (CustomerTrades_CompanyID, CustomerTrades_ExchangeSegment, CustomerTrades_SettlementNumber,
    CustomerTrades_SettlementType, CustomerTrades_TradeDate, CustomerTrades_TradeNumber, CustomerTrades_CustomerID,
    CustomerTrades_ProductID, CustomerTrades_TradeCategory, CustomerTrades_BuySell, CustomerTrades_Quantity,
    CustomerTrades_Price, CustomerTrades_IsLocked, CustomerTrades_Source) values
    ('COR0000001', 11, '2026240', 'N', '2026-12-10', 'ST1001', 'CLA0000001', 1, 'DL', 'B', 100, 2500, true, 'SplitSeed'),
    ('COR0000001', 11, '2026240', 'N', '2026-12-10', 'ST1002', 'CLA0000001', 2, 'SQ', 'S', 40, 1500, null, 'SplitSeed'),
    ('COR0000001', 11, '2026240', 'N', '2026-12-10', 'ST1003', 'CLA0000002', 1, 'DL', 'S', 25, 2510, true, 'SplitSeed');
