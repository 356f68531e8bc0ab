-- Client-related query report (management/frmNSECM_QBR_ClientRelated.aspx).
-- Segments: comma list of tbl_master_companyExchange.exch_internalId; dates arrive as text.
-- WhichQuery 1: the clients registered in those segments between the dates.
-- WhichQuery 2: the clients with no trade in those segments in the DayDormant days up to DateTo.
drop function if exists Sp_Fetch_QueryReport_NSECM_QBR_ClientRealted;
create function Sp_Fetch_QueryReport_NSECM_QBR_ClientRealted(Segments varchar, Company varchar, DayDormant int,
    DateFrom varchar, DateTo varchar, LegalStatus varchar, WhichQuery int)
returns table ("Sr No" bigint, "Client Name" varchar, "Client Code" varchar, "Segment" varchar,
    "Registration Date" varchar, "Last Trade Date" varchar) as $$
    with clients as (
        select c.cnt_internalId, c.cnt_firstName, x.crg_tcode, x.crg_exchange, x.crg_regisDate, e.exch_internalId,
            (select max(t.CustomerTrades_TradeDate) from trans_CustomerTrades t
              where t.CustomerTrades_CustomerID = c.cnt_internalId and t.CustomerTrades_CompanyID = Company
                and t.CustomerTrades_ExchangeSegment = e.exch_internalId
                and t.CustomerTrades_TradeDate::date <= DateTo::timestamp::date) as last_trade
        from tbl_master_contact c
        join tbl_master_legalstatus l on l.lgl_id = c.cnt_legalStatus and l.lgl_legalStatus = LegalStatus
        join tbl_master_contactExchange x on x.crg_cntId = c.cnt_internalId and x.crg_company = Company
        join tbl_master_companyExchange e on e.exch_compId = Company and e.exch_membershipType = x.crg_exchange
        where e.exch_internalId::text = any (string_to_array(replace(Segments, ' ', ''), ','))
    )
    select row_number() over (order by cnt_firstName, crg_exchange), cnt_firstName, crg_tcode, crg_exchange,
        to_char(crg_regisDate, 'DD-MM-YYYY'), to_char(last_trade, 'DD-MM-YYYY')
    from clients
    where (WhichQuery = 1 and crg_regisDate::date between DateFrom::timestamp::date and DateTo::timestamp::date)
       or (WhichQuery = 2 and (last_trade is null or last_trade::date <= DateTo::timestamp::date - DayDormant))
    order by 1
$$ language sql;
